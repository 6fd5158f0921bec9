// Shared helpers of the IXRIRIX.Presentation.X pages (ws comes from MyWebWindow's index.html).
function $(id) { return document.getElementById(id); }

function h(tag, cls, text) {
    var e = document.createElement(tag);
    if (cls) e.className = cls;
    if (text !== undefined && text !== null) e.textContent = text;
    return e;
}

// An image button whose picture swaps to the hover one under the mouse.
function iconButton(src, hover, title, onclick) {
    var b = h('button', 'icon');
    b.title = title || '';
    if (src) {
        var i = h('img');
        i.src = src;
        b.appendChild(i);
        if (hover) {
            b.onmouseenter = function () { i.src = hover; };
            b.onmouseleave = function () { i.src = src; };
        }
    } else {
        b.textContent = title || '?';
    }
    b.onclick = function (e) { e.stopPropagation(); onclick(); };
    return b;
}

// An avatar image, or the initials when there is none.
function avatar(src, initials) {
    if (src) {
        var i = h('img', 'avatar');
        i.src = src;
        return i;
    }
    return h('span', 'avatar', initials || '');
}

function fill(select, items, valueKey, textKey) {
    select.innerHTML = '';
    (items || []).forEach(function (o) { select.add(new Option(o[textKey], o[valueKey])); });
}

// Tells the host the size of the content (views that size their window to the page).
ws.resize = function () {
    var b = document.body;
    ws.callback('form_resize', { width: Math.ceil(b.scrollWidth), height: Math.ceil(b.getBoundingClientRect().height) });
};

// Elements with class "t" show English phrases; set_locale asks the host to translate them all.
ws.on('set_locale', function () {
    var phrases = [];
    document.querySelectorAll('.t').forEach(function (e) {
        if (!e.dataset.t) e.dataset.t = (e.placeholder || e.textContent).trim();
        phrases.push(e.dataset.t);
    });
    ws.callback('localize_phrases', { phrases: phrases });
});

ws.on('localize_phrases', function (map) {
    document.querySelectorAll('.t').forEach(function (e) {
        var t = map[e.dataset.t];
        if (!t) return;
        if (e.placeholder) e.placeholder = t;
        else e.textContent = t;
    });
    if (ws.translated) ws.translated();
});

// Re-reports the content size whenever the page's content or visibility changes.
ws.autoResize = function () {
    var timer = null;
    new MutationObserver(function () {
        clearTimeout(timer);
        timer = setTimeout(ws.resize, 50);
    }).observe(document.body, { attributes: true, childList: true, subtree: true, characterData: true });
    ws.resize();
};
