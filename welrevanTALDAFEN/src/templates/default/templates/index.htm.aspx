---!!!head.htm.aspx!!!---
<h2>1.数据库</h2>
<form method="post" action="---$$$includepath$$$---install/installaspx/utils.aspx?optype=webconfig&amp;edittype=all&amp;ac=c">
数据库连接:<input type="text" name="connstr" size="80" value="server=127.0.0.1,14330;database=taldafen;user id=sa;password=sa;" />
<input type="submit" value="保存" />
</form>
<form method="post" action="---$$$includepath$$$---install/installaspx/utils.aspx?optype=createtable">
<input type="submit" value="创建数据表" />
</form>
</body>
</html>
