<div class="right"><h3>---$$$webtitle$$$---</h3><ul><li><a href="utils.aspx?optype=index">全部线路</a></li><li><a href="utils.aspx?optype=place">到达地点</a></li></ul></div>
