---!!!head.htm.aspx!!!---
<h1>---$$$shorttitle$$$---</h1>
<div class="info">---$$$fromurl$$$--- 点击:<span class="hit">---$$$hit$$$---</span></div>
<div class="content">---$$$content$$$---</div>
---!!!foot.htm.aspx!!!---
