// Call history fragment (CallHistoryFragment): needs #ch_list; #ch_refresh is optional.
var ch = { icons: {}, items: [] };

ch.renderItem = function (it) {
    var row = h('div', 'item'), main = h('div', 'main');
    row.id = 'ch_' + it.id;
    if (it.statusIcon) {
        var s = h('img');
        s.src = it.statusIcon;
        row.appendChild(s);
    }
    row.appendChild(avatar(it.avatar, it.initials));
    main.appendChild(h('div', null, it.name || it.tel));
    main.appendChild(h('div', 'sub', (it.name ? it.tel + '  ' : '') + it.time));
    row.appendChild(main);
    (it.actions || []).forEach(function (a) {
        row.appendChild(iconButton(a.icon, a.iconHover, a.text, function () { ws.callback('call_history_crm_action', { id: it.id, actionId: a.id }); }));
    });
    row.appendChild(iconButton(null, null, '\u29C9', function () { ws.callback('call_history_copy', it.id); }));
    row.appendChild(iconButton(ch.icons.call, ch.icons.callHover, it.tel, function () { ws.callback('call_history_call', it.id); }));
    return row;
};

ch.render = function () {
    var list = $('ch_list'), group = null;
    list.innerHTML = '';
    ch.items.slice().sort(function (a, b) { return a.groupSortOrder < b.groupSortOrder ? -1 : a.groupSortOrder > b.groupSortOrder ? 1 : 0; })
        .forEach(function (it) {
            if (it.groupName !== group) {
                group = it.groupName;
                list.appendChild(h('div', 'group', group));
            }
            list.appendChild(ch.renderItem(it));
        });
    ws.callback('call_history_visible_items', ch.items.map(function (i) { return i.id; }));
};

ws.on('call_history_load_icons', function (icons) { ch.icons = icons; });
ws.on('call_history_load_items', function (data) {
    ch.items = data.items || [];
    ch.render();
});
ws.on('call_history_update_item', function (u) {
    var i = ch.items.map(function (x) { return x.id; }).indexOf(u.id), old = $('ch_' + u.id);
    if (i < 0 || !old) return;
    ch.items[i] = u;
    old.parentNode.replaceChild(ch.renderItem(u), old);
});
ws.on('call_history_refreshed', function (error) {
    if ($('ch_refresh')) $('ch_refresh').disabled = false;
    if (error) alert(error);
});

document.addEventListener('DOMContentLoaded', function () {
    if ($('ch_refresh')) $('ch_refresh').onclick = function () {
        this.disabled = true;
        ws.callback('call_history_refresh');
    };
});
