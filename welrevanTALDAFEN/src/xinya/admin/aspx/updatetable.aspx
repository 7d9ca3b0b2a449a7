<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="welrevan._TALDAFEN.xinya.admin.aspx.updatetable" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>新闻分类路径</title></head>
<body>
<form id="form1" runat="server">
<asp:DropDownList ID="ddlUp" runat="server" />
<asp:Button ID="Button1" runat="server" Text="改为完整分类路径" OnClick="Button1_Click" />
</form>
</body>
</html>
