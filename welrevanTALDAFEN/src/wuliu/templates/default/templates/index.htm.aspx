---!!!head.htm.aspx!!!---
<table border="1"><tr><th>线路</th><th>公司</th></tr>---$$$list$$$---</table>
---$$$page$$$---
<h2>发布线路</h2>
<form method="post" action="utils.aspx?optype=add">
出发:<input type="text" name="chufa" /> 直达:<input type="text" name="zhida" /> 公司:<input type="text" name="gongsi" /><br />
说明:<textarea name="content"></textarea><input type="submit" value="发布" />
</form>
</body>
</html>
