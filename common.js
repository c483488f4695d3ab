if (!window.opener && window.parent !== window) window.opener = window.parent;
function SignOff() { window.top.location.href = '/Default.aspx'; }
function height() { if (window.frameElement) window.frameElement.style.height = (document.body.scrollHeight + 40) + 'px'; }
var acBox, acReq;
function acHide() { if (acBox) acBox.parentNode.removeChild(acBox); acBox = null; }
function CallAjax(obj, method, evt, query) {
    if (evt && (evt.keyCode == 27 || evt.keyCode == 9)) { acHide(); return; }
    var hidden = document.getElementById(obj.id + '_hidden');
    if (obj.acText === undefined) { obj.acText = obj.defaultValue; obj.addEventListener('blur', function () { setTimeout(acHide, 200); }); }
    if (obj.value == obj.acText) return;
    obj.acText = obj.value;
    if (hidden) hidden.value = '';
    if (acReq) acReq.abort();
    acHide();
    if (obj.value == '') return;
    var x = acReq = new XMLHttpRequest();
    x.open('GET', '/AjaxList.ashx?m=' + encodeURIComponent(method) + '&q=' + encodeURIComponent(query || '') + '&t=' + encodeURIComponent(obj.value));
    x.onload = function () {
        if (x.status != 200 || !x.responseText) return;
        var r = obj.getBoundingClientRect();
        acBox = document.createElement('div');
        acBox.style.cssText = 'position:absolute;z-index:999;background:#fff;border:1px solid #888;cursor:pointer;min-width:' + r.width + 'px;left:' + (r.left + window.pageXOffset) + 'px;top:' + (r.bottom + window.pageYOffset) + 'px';
        x.responseText.split('\n').forEach(function (row) {
            var c = row.split('\t'), item = document.createElement('div');
            item.textContent = c[0];
            item.onmousedown = function () { obj.value = obj.acText = c[0]; if (hidden) hidden.value = c[1]; acHide(); };
            acBox.appendChild(item);
        });
        document.body.appendChild(acBox);
    };
    x.send();
}
function CallList(obj, method, evt) { CallAjax(obj, method, evt, ''); }
function ajax_showOptions(obj, method, evt, arg) { CallAjax(obj, method, evt, arg); }
