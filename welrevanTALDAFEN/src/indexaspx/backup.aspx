<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.indexaspx.backup" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>数据库备份</title></head>
<body>
<form id="form1" runat="server">

</form>
</body>
</html>
