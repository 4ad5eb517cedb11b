/* 邮件中心页面脚本：服务器端HTML调用的函数 */

// 站点根地址（由本脚本的地址去掉 js/WebMail.js 得到）
var SiteRoot = (function () {
    var s = document.currentScript, list = document.getElementsByTagName('script'), i;
    for (i = list.length - 1; !s && i >= 0; i--) {
        if (/js\/WebMail\.js(\?.*)?$/i.test(list[i].src)) { s = list[i]; }
    }
    return s ? s.src.replace(/js\/WebMail\.js(\?.*)?$/i, '') : '/';
})();

// 页面动态对象
var PageDynamicObject = { LoginDomainName: '' };

// 文档加载完成后执行
function DomReady(fn) {
    if (document.readyState === 'loading') {
        document.addEventListener('DOMContentLoaded', fn);
    } else {
        setTimeout(fn, 0);
    }
}

function ToQueryString(data) {
    var parts = [], k, v;
    for (k in data || {}) {
        if (Object.prototype.hasOwnProperty.call(data, k)) {
            v = data[k];
            if (v === null || v === undefined) { v = ''; }
            if (v instanceof Array) { v = v.join(','); }
            parts.push(encodeURIComponent(k) + '=' + encodeURIComponent(v));
        }
    }
    return parts.join('&');
}

// 以POST方式提交，handler(model) 收到解析后的 AjaxResultModel（格式错误时为 null）
function PostRaw(url, data, handler) {
    var xhr = new XMLHttpRequest();
    xhr.open('POST', /^(https?:|\/)/i.test(url) ? url : SiteRoot + url, true);
    xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded; charset=UTF-8');
    xhr.onreadystatechange = function () {
        if (xhr.readyState !== 4) { return; }
        var model = null;
        try { model = JSON.parse(xhr.responseText); } catch (e) { model = null; }
        handler(model && typeof model === 'object' ? model : null);
    };
    xhr.send(ToQueryString(data));
}

function RunScript(model) {
    if (model && model.Script) { eval(model.Script); }
}

// 提交到Ajax页面并处理 AjaxResultModel
function AjaxPost(url, data, callback) {
    PostRaw(url, data, function (model) {
        if (!model) { alert('服务器返回的数据无效！'); return; }
        if (model.IsSuccess) {
            if (callback) { callback(model); }
        } else {
            alert(model.ErrorMsg || '操作失败！');
        }
        RunScript(model);
    });
}

// 对话框
function ShowDialog(html) {
    var d = document.getElementById('DialogDIV');
    if (!d) {
        d = document.createElement('div');
        d.id = 'DialogDIV';
        d.style.cssText = 'position:fixed;top:10%;left:20%;width:60%;max-height:80%;overflow:auto;background:#fff;border:1px solid #888;padding:10px;z-index:1000;';
        document.body.appendChild(d);
    }
    d.innerHTML = html || '';
    return d;
}

function CloseDialog() {
    var d = document.getElementById('DialogDIV');
    if (d) { d.parentNode.removeChild(d); }
}

function LoadDialog(url, data) {
    AjaxPost(url, data, function (result) { ShowDialog(result.Result); });
}

// 在对话框中显示只读内容（加关闭按钮）
function LoadViewDialog(url, data) {
    AjaxPost(url, data, function (result) { ShowDialog(result.Result + '<div><a href="javascript:CloseDialog()">关闭</a></div>'); });
}

// 收集对话框中的字段并提交
function PostDialogForm(url, extraData, callback) {
    var data = {}, d = document.getElementById('DialogDIV'), k, i, f, list;
    if (d) {
        list = d.querySelectorAll('input[name],select[name],textarea[name]');
        for (i = 0; i < list.length; i++) {
            f = list[i];
            if ((f.type === 'checkbox' || f.type === 'radio') && !f.checked) { continue; }
            if (f.type === 'button' || f.type === 'submit' || f.type === 'file') { continue; }
            data[f.name] = data.hasOwnProperty(f.name) ? data[f.name] + ',' + f.value : f.value;
        }
    }
    for (k in extraData || {}) {
        if (extraData.hasOwnProperty(k)) { data[k] = extraData[k]; }
    }
    AjaxPost(url, data, callback);
}

// 选中的复选框的值，以逗号分隔
function GetCheckedValues(name) {
    var list = document.getElementsByName(name), v = [], i;
    for (i = 0; i < list.length; i++) {
        if (list[i].checked) { v.push(list[i].value); }
    }
    return v.join(',');
}

// 全选：带 data-checkall="名称" 的复选框勾选/取消同名复选框
function AttachCheckAll() {
    var list = document.querySelectorAll('input[data-checkall]'), i;
    for (i = 0; i < list.length; i++) {
        list[i].onclick = function () {
            var boxes = document.getElementsByName(this.getAttribute('data-checkall')), j;
            for (j = 0; j < boxes.length; j++) { boxes[j].checked = this.checked; }
        };
    }
}

// 检查新邮件
function CheckNewMessage() {
    PostRaw('Ajax/ServiceFactory/CheckNewMessage.aspx', {}, RunScript);
}

// 登录
function SubmitLoginAccount() {
    var u = document.getElementById('LoginUsername'), p = document.getElementById('LoginPassword');
    var name = u ? u.value.replace(/^\s+|\s+$/g, '') : '', pwd = p ? p.value : '';
    var status = document.getElementById('LoginStatusDIV');
    if (!name || !pwd) {
        if (status) { status.innerHTML = '请输入邮箱地址和登录密码！'; } else { alert('请输入邮箱地址和登录密码！'); }
        return;
    }
    if (PageDynamicObject.LoginDomainName && name.indexOf('@') < 0) { name += PageDynamicObject.LoginDomainName; }
    var code = (typeof PageParameterObject !== 'undefined' && PageParameterObject.SubSystemCode) || '';
    if (status) { status.innerHTML = '正在登录……'; }
    PostRaw('Ajax/User/Login.aspx?action=SubmitLoginAccount', { LoginUsername: name, LoginPassword: pwd, SubSystemCode: code }, function (model) {
        if (model && model.IsSuccess) {
            location.href = SiteRoot + 'WebMail.aspx';
            return;
        }
        var msg = model ? (model.ErrorMsg || '登录失败！') : '服务器返回的数据无效！';
        if (status) { status.innerHTML = msg; } else { alert(msg); }
        RunScript(model);
    });
}

function AttachEnterEventForLoginInput() {
    var ids = ['LoginUsername', 'LoginPassword'], i, el;
    for (i = 0; i < ids.length; i++) {
        el = document.getElementById(ids[i]);
        if (el) {
            el.onkeydown = function (e) {
                if ((e || window.event).keyCode === 13) { SubmitLoginAccount(); }
            };
        }
    }
    el = document.getElementById('LoginUsername');
    if (el) { el.focus(); }
}

function CancelLoginDomainName() {
    PageDynamicObject.LoginDomainName = '';
    var d = document.getElementById('DomainNameDIV');
    if (d) { d.parentNode.removeChild(d); }
}

function CloseWindow() {
    window.open('', '_self');
    window.close();
}

var WebMailClass = {
    InitiateWebMailGrid: function () { AttachCheckAll(); },
    // 主内容区高度随窗口变化：窗口高度减去 offset
    BlindWindowResizeEvent: function (offset) {
        var resize = function () {
            var d = document.getElementById('PageMainContentDIV');
            if (d) {
                d.style.height = Math.max(100, window.innerHeight - (offset || 0)) + 'px';
                d.style.overflow = 'auto';
            }
        };
        window.addEventListener('resize', resize);
        resize();
    }
};

var ContactClass = {
    InitiateMailContactGrid: function () { AttachCheckAll(); }
};

// 登录页：加载登录窗口
DomReady(function () {
    var box = document.getElementById('LoginFormContainerDIV');
    if (box) {
        AjaxPost('Ajax/User/Login.aspx?action=LoadLoginForm', {}, function (result) { box.innerHTML = result.Result; });
    }
});
