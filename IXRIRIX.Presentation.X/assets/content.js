// Renders config content (IXRIRIX.Common.X.ConfigContent: [{title, elements:[{type, cfg}]}]) into a
// container; update_control reads and writes the controls, user input posts user_interaction.
var content = { ctl: {} };

content.post = function (id, type, extra) {
    var p = extra || {};
    p.id = id;
    p.type = type;
    ws.callback('user_interaction', p);
};

content.input = function (w, c, t) {
    var inp = h(t === 'TextArea' ? 'textarea' : 'input');
    if (t !== 'TextArea') inp.type = t === 'NumTextBox' ? 'number' : (c.type || 'text');
    if (c.minValue !== undefined) inp.min = c.minValue;
    if (c.maxValue !== undefined) inp.max = c.maxValue;
    inp.value = c.value === undefined || c.value === null ? '' : c.value;
    inp.placeholder = c.placeholder || '';
    inp.readOnly = !!c.readOnly;
    inp.onchange = function () {
        c.value = inp.value;
        content.post(c.id, t === 'NumTextBox' ? 'numtextbox' : 'textbox', { value: inp.value });
    };
    w.appendChild(inp);
    return function () { return t === 'NumTextBox' ? Number(inp.value) : inp.value; };
};

content.select = function (w, c, t) {
    var sel = h('select');
    fill(sel, c.items, 'value', 'name');
    if (c.value !== undefined && c.value !== null) sel.value = c.value;
    sel.onchange = function () {
        c.value = sel.value;
        content.post(c.id, t.indexOf('Combo') >= 0 ? 'combobox' : 'selectbox', { value: sel.value });
    };
    w.appendChild(sel);
    return function () { return sel.value; };
};

content.grid = function (w, c) {
    var table = h('table', 'grid'), cols = c.cols || [], sel = {};
    if (c.renderHeaders !== false) {
        var tr = h('tr');
        cols.forEach(function (col) { tr.appendChild(h('th', null, col.title)); });
        table.appendChild(tr);
    }
    (c.rows || []).forEach(function (row) {
        var tr = h('tr');
        cols.forEach(function (col) {
            var td = h('td'), v = row[col.dataIndex];
            if (col.type === 'checkbox') {
                var cb = h('input');
                cb.type = 'checkbox';
                cb.checked = !!v;
                cb.disabled = !col.editable;
                cb.onchange = function () {
                    row[col.dataIndex] = cb.checked;
                    content.post(c.id, 'rowedit', { value: String(cb.checked), dataId: row.id, property: col.dataIndex });
                };
                td.appendChild(cb);
            } else if (col.type === 'icon') {
                if (v) {
                    var i = h('img');
                    i.src = v;
                    td.appendChild(i);
                }
            } else if (col.editable) {
                var inp = h('input');
                inp.value = v === undefined || v === null ? '' : v;
                inp.onchange = function () {
                    row[col.dataIndex] = inp.value;
                    content.post(c.id, 'rowedit', { value: inp.value, dataId: row.id, property: col.dataIndex });
                };
                td.appendChild(inp);
            } else {
                td.textContent = v === undefined || v === null ? '' : v;
            }
            tr.appendChild(td);
        });
        if (c.selection) tr.onclick = function () {
            if (c.selection !== 'multiple') {
                sel = {};
                table.querySelectorAll('tr.sel').forEach(function (x) { x.classList.remove('sel'); });
            }
            sel[row.id] = !sel[row.id];
            tr.classList.toggle('sel', sel[row.id]);
            content.post(c.id, 'gridselection', { value: Object.keys(sel).filter(function (k) { return sel[k]; }) });
        };
        table.appendChild(tr);
    });
    w.appendChild(table);
};

content.fieldMap = function (w, c) {
    var table = h('table', 'grid');
    (c.items || []).forEach(function (it) {
        var tr = h('tr'), type = h('select'), col = h('select');
        tr.appendChild(h('td', null, it.field));
        fill(type, c.types, 'Key', 'Value');
        fill(col, c.columns, 'Key', 'Value');
        type.value = it.type;
        col.value = it.column;
        type.disabled = col.disabled = !!it.disabled;
        type.onchange = col.onchange = function () {
            it.type = type.value;
            it.column = col.value;
            content.post(c.id, 'fieldmap', { value: c.items });
        };
        [type, col].forEach(function (s) { var td = h('td'); td.appendChild(s); tr.appendChild(td); });
        if (it.error) tr.appendChild(h('td', 'sub', it.error));
        table.appendChild(tr);
    });
    w.appendChild(table);
};

content.render = function (e) {
    var c = e.cfg || {}, t = e.type, w = h('div', 'row ctl ' + (c.width || '')), get = null;
    if (c.title && ['CheckBox', 'Radio', 'Button'].indexOf(t) < 0) w.appendChild(h('label', null, c.title));
    switch (t) {
        case 'Label':
            w.appendChild(h('div', null, c.text || c.value || ''));
            break;
        case 'TextBox':
        case 'NumTextBox':
        case 'TextArea':
        case 'ActionTextBox':
            get = content.input(w, c, t);
            break;
        case 'SelectBox':
        case 'ComboBox':
        case 'ActionSelectBox':
        case 'ActionComboBox':
            get = content.select(w, c, t);
            break;
        case 'CheckBox':
        case 'Radio':
            var lb = h('label'), cb = h('input');
            cb.type = t === 'Radio' ? 'radio' : 'checkbox';
            if (c.name) cb.name = c.name;
            cb.checked = !!c.value;
            cb.onchange = function () {
                c.value = cb.checked;
                content.post(c.id, t.toLowerCase(), { value: cb.checked });
            };
            lb.appendChild(cb);
            lb.appendChild(document.createTextNode(' ' + (c.text || c.title || '')));
            w.appendChild(lb);
            get = function () { return cb.checked; };
            break;
        case 'Button':
            var b = h('button', null, c.text || c.title || '');
            b.onclick = function () { content.post(c.id, 'button'); };
            w.appendChild(b);
            break;
        case 'ButtonArray':
            (c.buttons || []).forEach(function (x) { w.appendChild(content.render({ type: 'Button', cfg: x })); });
            break;
        case 'ControlGroup':
            (c.elements || []).forEach(function (x) { w.appendChild(content.render(x)); });
            break;
        case 'Separator':
            w.appendChild(h('hr'));
            break;
        case 'Progress':
            var pr = h('progress');
            pr.max = (c.max || 100) - (c.min || 0);
            if (!c.indeterminate) pr.value = (c.value || 0) - (c.min || 0);
            w.appendChild(pr);
            break;
        case 'Dropdown':
            var dd = h('select');
            fill(dd, [{ value: '', name: c.text || '' }].concat(c.items || []), 'value', 'name');
            dd.onchange = function () {
                content.post(c.id, 'dropdown', { value: dd.value });
                dd.selectedIndex = 0;
            };
            w.appendChild(dd);
            break;
        case 'FeatureList':
        case 'CheckedListBox':
            (c.items || []).forEach(function (it) {
                var l = h('label'), x = h('input');
                x.type = 'checkbox';
                x.checked = !!it.enabled;
                x.onchange = function () {
                    it.enabled = x.checked;
                    content.post(c.id, 'checkbox', { value: x.checked, dataId: it.id });
                };
                l.appendChild(x);
                l.appendChild(document.createTextNode(' ' + it.label));
                w.appendChild(l);
                w.appendChild(h('br'));
            });
            break;
        case 'Grid':
            content.grid(w, c);
            break;
        case 'TreeView':
            (c.nodes || []).forEach(function (n) {
                var d = h('div', 'node', n.label);
                d.style.paddingLeft = (n.path.split(/[\/\\.]/).length - 1) * 16 + 'px';
                d.onclick = function () { content.post(c.id, 'treeviewnodeselect', { value: true, dataId: n.path }); };
                w.appendChild(d);
            });
            break;
        case 'FieldMap':
            content.fieldMap(w, c);
            break;
        default:
            w.appendChild(h('div', null, c.text || c.value || ''));
    }
    if (t.indexOf('Action') === 0) {
        var ab = h('button', null, c.buttonText || '...');
        ab.disabled = !!c.buttonDisabled;
        ab.onclick = function () { content.post(c.id, 'guessbuttonclicked'); };
        w.appendChild(ab);
    }
    if (c.labelInfo) w.appendChild(h('div', 'sub', c.labelInfo));
    if (c.disabled) w.querySelectorAll('input, select, textarea, button').forEach(function (x) { x.disabled = true; });
    w.hidden = !!c.invisible;
    if (c.id) content.ctl[c.id] = { e: e, w: w, get: get };
    return w;
};

// Fills the container with the sections.
content.load = function (container, sections) {
    // The controls of pages shown earlier stay known: saving reads every page the user opened.
    container.innerHTML = '';
    (sections || []).forEach(function (s) {
        var sec = h('div', 'section');
        if (s.title) sec.appendChild(h('h3', null, s.title));
        (s.elements || []).forEach(function (e) { sec.appendChild(content.render(e)); });
        container.appendChild(sec);
    });
};

ws.on('update_control', function (p) {
    var x = content.ctl[p.id];
    if (!x) return null;
    if (p.action === 'get') return p.property === 'value' && x.get ? x.get() : x.e.cfg[p.property];
    x.e.cfg[p.property] = p.value;
    var w = content.render(x.e);
    x.w.parentNode.replaceChild(w, x.w);
    return null;
});
