<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>---$$$webtitle$$$---</title></head>
<body>
<h1><a href="utils.aspx?optype=index">---$$$webtitle$$$---</a></h1>
<form method="get" action="utils.aspx"><input type="hidden" name="optype" value="index" /><input type="text" name="s" value="---$$$s$$$---" /><input type="submit" value="搜索" /></form>
