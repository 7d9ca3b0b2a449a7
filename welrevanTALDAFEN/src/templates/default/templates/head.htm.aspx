<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>TALDAFEN 安装</title></head>
<body>
<h1>TALDAFEN 安装程序</h1>
<p><a href="---$$$includepath$$$---install/installaspx/utils.aspx">1.数据库</a> | <a href="---$$$includepath$$$---install/installaspx/utils.aspx?optype=site">2.网站设置</a> | <a href="---$$$includepath$$$---install/installaspx/utils.aspx?optype=hosttran">3.转发域名和完成</a></p>
