// Scripts shared by the pages.

function SignOff() {
    window.location.href = '/Login.aspx?ReturnUrl=' + encodeURIComponent(window.location.pathname + window.location.search);
}

// Typed list: lists the rows of the list `spec` that begin with the box's text under the box;
// picking one puts its text in the box and its id in the element `<box id>_hidden`.
function CallAjax(box, method, event, spec) {
    var list = document.getElementById(box.id + '_list');
    if (!list) {
        list = document.createElement('div');
        list.id = box.id + '_list';
        list.style.cssText = 'position:absolute;background:#fff;border:1px solid #999;z-index:10';
        box.parentNode.insertBefore(list, box.nextSibling);
    }
    var request = new XMLHttpRequest();
    request.open('GET', '/' + method + '.ashx?spec=' + encodeURIComponent(spec) + '&text=' + encodeURIComponent(box.value));
    request.onload = function () {
        list.innerHTML = '';
        request.responseText.split('\n').forEach(function (line) {
            if (!line) return;
            var item = document.createElement('div');
            var at = line.lastIndexOf('|');
            item.textContent = line.substring(0, at);
            item.style.cursor = 'pointer';
            item.onmousedown = function () {
                box.value = item.textContent;
                document.getElementById(box.id + '_hidden').value = line.substring(at + 1);
                list.innerHTML = '';
            };
            list.appendChild(item);
        });
    };
    request.send();
}
