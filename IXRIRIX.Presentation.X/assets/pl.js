// Presence list fragment (AdvancedPresenceListFragment): needs #pl_list, #pl_search, #pl_group_by,
// #pl_sort_by and #pl_cc (call-centre view checkbox).
var pl = { icons: {}, cfg: {}, peers: [], expanded: {} };

pl.renderPeer = function (p) {
    var row = h('div', 'item'), main = h('div', 'main'), dot = h('span', 'dot');
    row.id = 'pl_' + p.id;
    row.appendChild(avatar(p.avatar, p.initials));
    main.appendChild(h('div', null, p.line1));
    if (p.line2Visible !== false) main.appendChild(h('div', 'sub', p.line2 || p.tel || ''));
    main.onclick = function () { ws.callback('presence_peer_info', p.id); };
    row.appendChild(main);
    if (p.hookState && p.hookState.color) dot.style.background = p.hookState.color;
    row.appendChild(dot);
    if (pl.cfg.showButtons !== false) {
        row.appendChild(iconButton(null, null, p.isFavourite ? '\u2605' : '\u2606', function () { ws.callback('presence_favourite', p.id); }));
        if (p.showTeams) row.appendChild(iconButton(null, null, 'Teams', function () { ws.callback('presence_open_url', { id: p.id, kind: 'teams' }); }));
        if (p.showWebex) row.appendChild(iconButton(null, null, 'Webex', function () { ws.callback('presence_open_url', { id: p.id, kind: 'webex' }); }));
        if (p.canPickup) row.appendChild(iconButton(pl.icons.pickup, pl.icons.pickupHover, 'Pickup', function () { ws.callback('presence_pickup', p.id); }));
        if (p.canMakeCall) row.appendChild(iconButton(pl.icons.call, pl.icons.callHover, p.tel, function () { ws.callback('presence_call', p.id); }));
    }
    row.ondblclick = function () { if (p.canMakeCall) ws.callback('presence_call', p.id); };
    return row;
};

pl.isExpanded = function (g) { return !pl.cfg.expandedGroups || !pl.cfg.expandedGroups.length || pl.expanded[g]; };

pl.render = function () {
    var list = $('pl_list'), groups = {}, order = [], visible = [];
    list.innerHTML = '';
    pl.peers.forEach(function (p) {
        var g = p.groupId || '';
        if (!groups[g]) {
            groups[g] = { name: p.groupName, sort: p.groupSortOrder, peers: [] };
            order.push(g);
        }
        groups[g].peers.push(p);
    });
    order.sort(function (a, b) { return groups[a].sort < groups[b].sort ? -1 : groups[a].sort > groups[b].sort ? 1 : 0; });
    order.forEach(function (g) {
        var open = pl.isExpanded(g);
        if (groups[g].name) {
            var head = h('div', 'group', (open ? '\u25BE ' : '\u25B8 ') + groups[g].name + ' (' + groups[g].peers.length + ')');
            head.onclick = function () { pl.toggle(g, order); };
            list.appendChild(head);
        }
        if (!open) return;
        groups[g].peers.forEach(function (p) {
            list.appendChild(pl.renderPeer(p));
            visible.push(p.id);
        });
    });
    ws.callback('presence_visible_peers', visible);
};

pl.toggle = function (g, order) {
    order.forEach(function (x) { if (pl.isExpanded(x)) pl.expanded[x] = true; });
    pl.expanded[g] = !pl.isExpanded(g);
    pl.cfg.expandedGroups = Object.keys(pl.expanded).filter(function (k) { return pl.expanded[k]; });
    ws.callback('presence_expanded_groups', pl.cfg.expandedGroups);
    pl.render();
};

ws.on('presence_load_icons', function (icons) { pl.icons = icons; });
ws.on('presence_load_config', function (cfg) {
    pl.cfg = cfg;
    pl.expanded = {};
    (cfg.expandedGroups || []).forEach(function (g) { pl.expanded[g] = true; });
    fill($('pl_group_by'), cfg.availableGroupBy, 'id', 'text');
    fill($('pl_sort_by'), cfg.availableSortBy, 'id', 'text');
    $('pl_group_by').value = cfg.groupBy;
    $('pl_sort_by').value = cfg.sortBy;
    $('pl_cc').checked = cfg.callCenterView;
    pl.render();
});
ws.on('presence_load_peers', function (peers) {
    pl.peers = peers || [];
    pl.render();
});
ws.on('presence_update_peer', function (u) {
    var p = pl.peers.filter(function (x) { return x.id === u.id; })[0];
    if (!p) return;
    var regroup = ('groupId' in u && u.groupId !== p.groupId) || 'groupSortOrder' in u;
    Object.keys(u).forEach(function (k) { p[k] = u[k]; });
    var old = $('pl_' + u.id);
    if (regroup) pl.render();
    else if (old) old.parentNode.replaceChild(pl.renderPeer(p), old);
});

document.addEventListener('DOMContentLoaded', function () {
    $('pl_search').oninput = function () { ws.callback('presence_search', this.value); };
    $('pl_group_by').onchange = function () { ws.callback('presence_group_by', this.value); };
    $('pl_sort_by').onchange = function () { ws.callback('presence_sort_by', this.value); };
    $('pl_cc').onchange = function () { ws.callback('presence_call_center_view', this.checked); };
});
