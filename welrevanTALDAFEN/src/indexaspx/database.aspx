<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="welrevan._TALDAFEN.indexaspx.database" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>数据库结构</title></head>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="txtDataBase" runat="server" Width="600" Text="<%$ ConnectionStrings:connstr %>" />
<asp:PlaceHolder ID="plh" runat="server" />
</form>
</body>
</html>
