<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.user.common.utils" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>加密解密</title></head>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="txtInPut" runat="server" Width="400" />
<asp:Button ID="btnEncry" runat="server" Text="加密" OnClick="btnEncry_Click" />
<asp:Button ID="btnDecry" runat="server" Text="解密" OnClick="btnDecry_Click" /><br />
结果:<asp:Label ID="lblShow" runat="server" /><br />
<asp:FileUpload ID="fupCheck" runat="server" />
<asp:Button ID="btnDoUpload" runat="server" Text="查看文件类型" OnClick="btnDoUpload_Click" />
MIME:<asp:Label ID="lblMime" runat="server" />
</form>
</body>
</html>
