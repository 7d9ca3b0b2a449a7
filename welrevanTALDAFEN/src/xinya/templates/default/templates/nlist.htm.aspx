---!!!head.htm.aspx!!!---
<h1>---$$$title$$$---</h1>
<div class="list">---$$$nlist($id$)$$$---</div>
---!!!foot.htm.aspx!!!---
