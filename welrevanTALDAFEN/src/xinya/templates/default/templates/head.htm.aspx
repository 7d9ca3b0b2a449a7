<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>---$$$title$$$--- - ---$$$webtitle$$$---</title>
<meta name="keywords" content="---$$$keywords$$$---" /><meta name="description" content="---$$$description$$$---" /></head>
<body>
<div class="head"><a href="xinyaindex.aspx">---$$$webtitle$$$---</a></div>
<div class="path">---$$$currentpath$$$---</div>
