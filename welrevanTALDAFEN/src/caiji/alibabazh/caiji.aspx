<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.caiji.alibabazh.caiji" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>阿里巴巴采集</title></head>
<body>
<form id="form1" runat="server">
<a href="utils.aspx">阿里巴巴采集任务</a>
</form>
</body>
</html>
