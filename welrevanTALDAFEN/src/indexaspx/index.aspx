<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.indexaspx.shuangseqiu" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>工具</title></head>
<body>
<form id="form1" runat="server">
<ul><li><a href="database.aspx">数据库结构</a></li><li><a href="encdec.aspx">加密解密</a></li></ul>
</form>
</body>
</html>
