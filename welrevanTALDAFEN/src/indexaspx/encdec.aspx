<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.indexaspx.encdec" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>加密解密</title></head>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="txtResult" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /><br />
<asp:Button ID="btnEnc" runat="server" Text="加密" OnClick="btnEnc_Click" />
<asp:Button ID="btnDec" runat="server" Text="解密" OnClick="btnDec_Click" />
<asp:Button ID="btnMd5" runat="server" Text="MD5(32位)" OnClick="btnMd5_Click" />
<asp:Button ID="btnMd516" runat="server" Text="MD5(16位)" OnClick="btnMd516_Click" />
</form>
</body>
</html>
