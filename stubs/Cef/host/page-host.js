// Stand-in for the Chromium (CEF) engine behind CefBrowserControl: runs a web window's page and its scripts in jsdom
// (a DOM without rendering). Reads one JSON command a line on stdin, writes one JSON line per answer or page post:
//   {op:'load', html}        -> builds the page; its posts come out as {ev: <EventData JSON text>}
//   {op:'eval', id, script}  -> {id, result} (text, or null) or {id, error}
//   {op:'text', id}          -> {id, result}: the page's visible text
// It writes {ready:true} once jsdom is loaded.
'use strict';
const readline = require('readline');
const { JSDOM, VirtualConsole } = require('jsdom');

let dom = null;

function send(obj) {
    process.stdout.write(JSON.stringify(obj) + '\n');
}

function load(html) {
    if (dom) dom.window.close();
    const virtualConsole = new VirtualConsole();
    virtualConsole.on('jsdomError', e => process.stderr.write('page: ' + (e.stack || e.message) + '\n'));
    // The pages carry their scripts and styles inline as data: URIs, which the "usable" loader runs.
    dom = new JSDOM(html, {
        runScripts: 'dangerously',
        resources: 'usable',
        pretendToBeVisual: true,
        virtualConsole,
        beforeParse(window) {
            // The channel index.html's bridge posts through (WebView2's; the bridge takes the first one it finds).
            window.chrome = { webview: { postMessage: json => send({ ev: String(json) }) } };
            // Nothing is laid out: the body measures as its text in the stand-in's text box (16 px a line, 7 a letter).
            const size = () => {
                const lines = visibleText(window.document).split('\n');
                return { width: 7 * Math.max(...lines.map(l => l.length)) + 16, height: 16 * lines.length + 16 };
            };
            const body = window.HTMLBodyElement.prototype;
            Object.defineProperty(body, 'scrollWidth', { get: () => size().width });
            Object.defineProperty(body, 'scrollHeight', { get: () => size().height });
            body.getBoundingClientRect = () => {
                const s = size();
                return { x: 0, y: 0, left: 0, top: 0, width: s.width, height: s.height, right: s.width, bottom: s.height };
            };
        }
    });
}

// As the engine hands results to the host: text as it is, other values as JSON text, nothing as null.
function toResult(v) {
    if (v === undefined || v === null) return null;
    if (typeof v === 'string') return v;
    if (typeof v !== 'object') return String(v);
    return JSON.stringify(v);
}

function visibleText(document) {
    if (!document || !document.body) return '';
    const body = document.body.cloneNode(true);
    body.querySelectorAll('script, style, [hidden]').forEach(e => e.remove());
    return body.textContent.split('\n').map(l => l.trim()).filter(l => l).join('\n');
}

readline.createInterface({ input: process.stdin }).on('line', line => {
    if (!line.trim()) return;
    const cmd = JSON.parse(line);
    if (cmd.op === 'load') {
        load(cmd.html);
    } else if (cmd.op === 'eval') {
        try {
            if (!dom) throw new Error('No page loaded');
            send({ id: cmd.id, result: toResult(dom.window.eval(cmd.script)) });
        } catch (e) {
            send({ id: cmd.id, error: String(e && e.message || e) });
        }
    } else if (cmd.op === 'text') {
        send({ id: cmd.id, result: visibleText(dom && dom.window.document) });
    }
}).on('close', () => process.exit(0));
send({ ready: true });
