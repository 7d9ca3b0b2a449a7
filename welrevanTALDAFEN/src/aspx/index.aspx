<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.aspx.index" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>TALDAFEN</title></head>
<body>
<form id="form1" runat="server">
<h1>TALDAFEN</h1>
<ul>
<li><a href="<%= webUrl("caiji") %>">采集 caiji</a></li>
<li><a href="<%= webUrl("count") %>">下载统计 count</a></li>
<li><a href="<%= webUrl("install") %>">安装 install</a></li>
<li><a href="<%= webUrl("user") %>">管理 user</a></li>
<li><a href="<%= webUrl("wuliu") %>">物流 wuliu</a></li>
<li><a href="<%= webUrl("xinya") %>">网站 xinya</a></li>
</ul>
</form>
</body>
</html>
