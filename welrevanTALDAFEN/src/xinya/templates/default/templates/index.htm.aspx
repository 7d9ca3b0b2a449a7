---!!!head.htm.aspx!!!---
<h1>---$$$title$$$---</h1>
<div class="content">---$$$content$$$---</div>
---!!!foot.htm.aspx!!!---
