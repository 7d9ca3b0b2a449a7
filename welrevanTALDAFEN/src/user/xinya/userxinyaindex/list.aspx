<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.user.xinya.userxinyaindex.list" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><base href="/user/xinya/userxinyaindex/" /><title>内容管理</title>
<script type="text/javascript" src="/js/taldafen.js"></script>
<script type="text/javascript">
<%= url %>
var editid = null;
function show() {
    doXmlHttp('get', true, 'utils.aspx?optype=showcontent&url=' + url + '&id=' + urlTemp.replace('-', '') + '&page=' + page + '&t=' + Math.random(), null, 'showContent()');
}
function showContent() {
    $('content').innerHTML = xmlHttp.responseText;
    var spans = $('content').getElementsByTagName('span');
    for (var i = 0; i < spans.length; i++) {
        var m = spans[i].id.match(/^([a-z]+?)(\d+)(edit|del)$/);
        if (m) spans[i].onclick = (function (id, op) { return function () { if (op == 'edit') edit(id); else del(id); }; })(m[2], m[3]);
    }
}
function edit(id) {
    editid = id;
    doXmlHttp('get', true, 'utils.aspx?optype=showedit&url=' + url + (id ? '&id=' + id : '') + '&t=' + Math.random(), null, 'showEdit()');
}
function showEdit() {
    bg();
    cfDiv('editdiv', xmlHttp.responseText, '10%', '5%', '80%', '90%');
    $('editdiv').style.display = 'block';
    $('subedit').alt = '保存';
    $('canceledit').alt = '取消';
    $('subedit').onclick = function () { submitedit(url + '-info', 'submit/' + url + (editid ? '/' + editid : '') + ext); };
    $('canceledit').onclick = function () { thisHide('editdiv'); };
}
// 提交编辑表格中的输入项
function submitedit(tableid, action) {
    var inputs = $(tableid).querySelectorAll('input[name],textarea[name]'), data = [];
    for (var i = 0; i < inputs.length; i++) data.push(inputs[i].name + '=' + encodeURIComponent(inputs[i].value));
    doXmlHttp('post', true, action, data.join('&'), 'editResult()');
}
function editResult() {
    alert(xmlHttp.responseText);
    if (xmlHttp.responseText == 'OK') { thisHide('editdiv'); show(); }
}
function del(id) {
    if (confirm('确定删除?')) doXmlHttp('get', true, 'utils.aspx?optype=del&url=' + url + '&id=' + id, null, 'show()');
}
// 上传图片,网址加到图片输入框
function uploadPic() {
    var f = new FormData($('upform'));
    f.append('uploadpath', (document.cookie.match(/uploadpath=([^;]*)/) || ['', ''])[1]);
    var x = new XMLHttpRequest();
    x.open('POST', '/indexaspx/upload.aspx');
    x.onload = function () {
        var pic = document.getElementsByName('thumpic')[0];
        if (x.responseText.indexOf('OK') == 0 && pic) pic.value = (pic.value ? pic.value + ',' : '') + x.responseText.substring(2);
        else alert(x.responseText);
    };
    x.send(f);
}
window.onload = show;
</script>
</head>
<body>
<form id="form1" runat="server">
<a href="/user/aspx/xinya.aspx">返回</a> <input type="button" value="添加" onclick="edit(null)" />
<div id="content"></div>
</form>
<form id="upform" style="position:fixed;right:0;bottom:0;z-index:10;background:#ffd;">图片:<input type="file" name="pic" multiple="multiple" /><input type="hidden" name="typehidden" value="icon" /><input type="button" value="上传到图片框" onclick="uploadPic()" /></form>
</body>
</html>
