---!!!head.htm.aspx!!!---
<h2>2.网站设置</h2>
<form method="post" action="---$$$includepath$$$---install/installaspx/utils.aspx?optype=config">
网站名称:<input type="text" name="webtitle" value="TALDAFEN" />
<input type="submit" value="保存" />
</form>
</body>
</html>
