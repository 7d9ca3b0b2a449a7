<div class="foot">---$$$webtitle$$$---</div>
</body>
</html>
