---!!!head.htm.aspx!!!---
<h1>---$$$title$$$---</h1>
<div class="content">---$$$content$$$------$$$demo$$$---</div>
<div class="list">---$$$plist($id$)$$$---</div>
<script type="text/javascript">
var demo = document.getElementById('demopagetype$$$id$$$');
if (demo) demo.onclick = function () {
    var x = new XMLHttpRequest();
    x.open('GET', 'xinyaindex.aspx?url=demo&table=pagetype&id=$$$id$$$');
    x.onload = function () { demo.parentNode.querySelector('.demo').innerHTML = '<a href="' + x.responseText + '">' + x.responseText + '</a>'; };
    x.send();
};
</script>
---!!!foot.htm.aspx!!!---
