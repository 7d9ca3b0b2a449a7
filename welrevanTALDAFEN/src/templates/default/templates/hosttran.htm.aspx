---!!!head.htm.aspx!!!---
<h2>3.转发域名</h2>
<form method="post" action="---$$$includepath$$$---install/installaspx/utils.aspx?optype=settran&amp;ac=c">
转发(名称|目标):<input type="text" name="hosttran" />
<select name="edittype"><option value="add">添加</option><option value="del">删除</option></select>
<input type="submit" value="提交" />
</form>
<form method="post" action="---$$$includepath$$$---install/installaspx/utils.aspx?optype=laststep">
<input type="submit" value="完成安装" />
</form>
</body>
</html>
