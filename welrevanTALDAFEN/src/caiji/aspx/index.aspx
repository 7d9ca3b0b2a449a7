<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.caiji.aspx.index" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>采集</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblGreeting" runat="server" Text="采集系统" />
<ul><li><a href="../alibabazh/utils.aspx">阿里巴巴采集</a></li></ul>
</form>
</body>
</html>
