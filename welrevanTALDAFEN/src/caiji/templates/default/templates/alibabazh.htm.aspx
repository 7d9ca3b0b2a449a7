<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>阿里巴巴采集</title>
<script type="text/javascript" src="/js/taldafen.js"></script>
---@@@jsfun@@@---
<script type="text/javascript">
function doaddResult(id) {
    alert(xmlHttp.responseText);
    if (xmlHttp.responseText == 'OK') { thisHide(id); location.reload(); }
}
</script>
</head>
<body>
<h1>阿里巴巴采集任务</h1>
<input type="button" value="新增任务" onclick="addtask()" />
<table border="1"><tr><th>网址</th><th>关键字</th><th>省份</th></tr>---$$$list$$$---</table>
</body>
</html>
