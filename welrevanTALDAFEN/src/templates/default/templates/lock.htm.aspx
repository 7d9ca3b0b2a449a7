<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>TALDAFEN 已安装</title></head>
<body>
<div class="inner"></div>
<p><a href="---$$$includepath$$$---">返回首页</a></p>
</body>
</html>
