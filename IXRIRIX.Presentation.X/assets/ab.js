// Address book fragment (AddressBookFragment): needs #ab_list and #ab_status, optionally #ab_query,
// #ab_source and #ab_search (own search box); ab.dedup makes a record click link it (Dedup window).
var ab = { icons: {}, items: [], states: {}, dedup: false };

ab.search = function () {
    ws.callback('address_book_run_search', { query: $('ab_query') ? $('ab_query').value : null, what: null, where: null });
};

ab.renderStatus = function () {
    var st = $('ab_status');
    st.innerHTML = '';
    Object.keys(ab.states).forEach(function (k) {
        var s = ab.states[k], line = h('div', null, s.text);
        if (s.hasMore) {
            var more = h('a', null, ' More');
            more.href = '#';
            more.onclick = function (e) { e.preventDefault(); ws.callback('address_book_more_results', k); };
            line.appendChild(more);
        }
        st.appendChild(line);
    });
};

ab.renderItem = function (it) {
    var row = h('div', 'item'), x = it.item, main = h('div', 'main');
    row.id = 'ab_' + it.id;
    if (it.isPeer) {
        row.appendChild(avatar(x.avatar, x.initials));
        main.appendChild(h('div', null, x.line1));
        if (x.line2Visible !== false) main.appendChild(h('div', 'sub', x.line2));
        row.appendChild(main);
        var dot = h('span', 'dot');
        if (x.hookState && x.hookState.color) dot.style.background = x.hookState.color;
        row.appendChild(dot);
        if (x.canMakeCall !== false && ab.icons.tel) row.appendChild(iconButton(ab.icons.tel, ab.icons.telHover, x.tel, function () { ws.callback('address_book_peer_call', it.id); }));
        return row;
    }
    row.appendChild(avatar(x.lightImage, ''));
    main.appendChild(h('div', null, x.name));
    var tags = h('div', 'sub', it.source);
    (x.tags || []).forEach(function (t) {
        var tag = h('span', 'tag', t.text);
        tag.style.background = t.bg;
        tag.style.color = t.fg;
        tags.insertBefore(tag, tags.firstChild);
    });
    main.appendChild(tags);
    row.appendChild(main);
    if (ab.dedup) {
        row.style.cursor = 'pointer';
        row.onclick = function () { ws.callback('address_book_dedup', it.id); };
    }
    (x.actions || []).forEach(function (a) {
        row.appendChild(iconButton(a.icon, a.iconHover, a.text, function () { ws.callback('address_book_action', { id: it.id, action: a.name }); }));
    });
    row.appendChild(iconButton(null, null, '\u29C9', function () { ws.callback('address_book_copy', it.id); }));
    return row;
};

ab.render = function () {
    var list = $('ab_list');
    list.innerHTML = '';
    ab.items.forEach(function (it) { list.appendChild(ab.renderItem(it)); });
    ws.callback('address_book_visible_items', ab.items.filter(function (i) { return i.isPeer; }).map(function (i) { return i.id; }));
};

ws.on('address_book_load_icons', function (icons) { ab.icons = icons; });
ws.on('address_book_set_query', function (q) { if ($('ab_query')) $('ab_query').value = q; });
ws.on('address_book_selected_source', function (id) { if ($('ab_source')) $('ab_source').value = id; });
// Lists come as separate arguments (the host's params array).
ws.on('address_book_load_sources', function () { if ($('ab_source')) fill($('ab_source'), [].slice.call(arguments), 'id', 'text'); });
ws.on('address_book_activate', function (on) { if (on && $('ab_query')) $('ab_query').focus(); });
ws.on('address_book_load_items', function () {
    ab.items = [].slice.call(arguments);
    ab.render();
});
ws.on('address_book_update_item', function (u) {
    var it = ab.items.filter(function (i) { return i.id === u.id; })[0], old = $('ab_' + u.id);
    if (!it || !old) return;
    Object.keys(u).forEach(function (k) { if (k !== 'id') it.item[k] = u[k]; });
    old.parentNode.replaceChild(ab.renderItem(it), old);
});
ws.on('address_book_search_in_progress', function (s) {
    ab.states[s.sourceId] = { text: s.source + ': ' + (s.error || (s.finished ? 'done' : 'searching...')), hasMore: s.finished && s.hasMore };
    ab.renderStatus();
});
ws.on('address_book_no_more_results', function (s) {
    ab.states[s.sourceId] = { text: s.source + ': ' + (s.isEmpty ? 'no results' : 'no more results') };
    ab.renderStatus();
});
ws.on('address_book_search_completed', function (isEmpty) {
    ab.states = {};
    if (isEmpty) ab.states[''] = { text: 'No results' };
    ab.renderStatus();
});

document.addEventListener('DOMContentLoaded', function () {
    if ($('ab_query')) $('ab_query').addEventListener('keydown', function (e) { if (e.keyCode === 13) ab.search(); });
    if ($('ab_search')) $('ab_search').onclick = ab.search;
    if ($('ab_source')) $('ab_source').onchange = function () { ws.callback('address_book_source_changed', this.value); };
    if ($('ab_add')) $('ab_add').onclick = function () { ws.callback('address_book_add_contact'); };
});
