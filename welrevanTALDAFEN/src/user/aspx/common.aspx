<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.user.aspx.common" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>常用工具</title></head>
<body>
<form id="form1" runat="server">
<ul><li><a href="../common/utils.aspx">加密解密和文件类型</a></li></ul>
</form>
</body>
</html>
