// 网站共用脚本:采集和后台页面调用的 $、trim、bg、cfDiv、thisHide、doXmlHttp
function $(id) { return document.getElementById(id); }
String.prototype.trim = function () { return this.replace(/^\s+|\s+$/g, ''); };
var xmlHttp;
// 发送请求,完成后执行callback字符串,结果在xmlHttp.responseText
function doXmlHttp(method, async, url, data, callback) {
    xmlHttp = new XMLHttpRequest();
    xmlHttp.open(method, url, async);
    if (method.toLowerCase() == 'post') xmlHttp.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded; charset=utf-8');
    xmlHttp.onreadystatechange = function () { if (xmlHttp.readyState == 4) eval(callback); };
    xmlHttp.send(data);
}
// 半透明背景
function bg() {
    var d = $('bgdiv') || document.body.appendChild(document.createElement('div'));
    d.id = 'bgdiv';
    d.style.cssText = 'position:fixed;left:0;top:0;width:100%;height:100%;background:#000;opacity:0.3;';
}
// 弹出层
function cfDiv(id, html, left, top, width, height) {
    var d = $(id) || document.body.appendChild(document.createElement('div'));
    d.id = id;
    d.style.cssText = 'position:fixed;overflow:auto;background:#fff;border:1px solid #999;left:' + left + ';top:' + top + ';width:' + width + ';height:' + height + ';';
    d.innerHTML = html;
}
function thisHide(id) {
    $(id).style.display = 'none';
    if ($('bgdiv')) $('bgdiv').style.display = 'none';
}
