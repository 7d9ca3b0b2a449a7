---!!!head.htm.aspx!!!---
<h1>---$$$shorttitle$$$---</h1>
<div class="pics" id="pics"></div>
<div class="pdetails">---$$$pdetails$$$---</div>
<div class="content">---$$$content$$$---</div>
<script type="text/javascript">
var arrPic = [];
---$$$thumpic$$$---
for (var i = 0; i < arrPic.length; i++)
    document.getElementById('pics').innerHTML += '<a href="' + arrPic[i].zoomPic + '"><img src="' + arrPic[i].smallPic + '" alt="" /></a> <a href="' + arrPic[i].originPic + '">原图</a> ';
var ipxml = new XMLHttpRequest();
ipxml.open('GET', '/aspx/ip.aspx?id=1');
ipxml.onload = function () { document.getElementById('ip').innerHTML = ipxml.responseText; };
ipxml.send();
</script>
---!!!foot.htm.aspx!!!---
