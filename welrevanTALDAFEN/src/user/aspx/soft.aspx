<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.user.aspx.soft" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>软件</title></head>
<body>
<form id="form1" runat="server">
<p>软件下载统计见 /count/</p>
</form>
</body>
</html>
