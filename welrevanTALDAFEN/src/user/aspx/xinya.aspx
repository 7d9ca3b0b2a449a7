<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.user.aspx.xinya" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>网站管理</title></head>
<body>
<form id="form1" runat="server">
<ul>
<li><a href="../xinya/userxinyaindex/list.aspx?url=p">产品</a></li>
<li><a href="../xinya/userxinyaindex/list.aspx?url=psort">产品分类</a></li>
<li><a href="../xinya/userxinyaindex/list.aspx?url=n">新闻</a></li>
<li><a href="../xinya/userxinyaindex/list.aspx?url=nsort">新闻分类</a></li>
<li><a href="../xinya/userxinyaindex/list.aspx?url=common">公告</a></li>
<li><a href="../xinya/userxinyaindex/list.aspx?url=lang">语言</a></li>
</ul>
</form>
</body>
</html>
