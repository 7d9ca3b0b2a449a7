---!!!head.htm.aspx!!!---
<h2>---$$$chufa$$$--- → ---$$$zhida$$$---</h2>
<p>周转:---$$$zhouzhuan$$$---</p>
<p>公司:---$$$gongsi$$$---</p>
<div>---$$$content$$$---</div>
</body>
</html>
