// Stand-in for the embedded Chromium (CEF) browser control: nothing is rendered or run. It keeps the HTML it is given
// and shows the page's text, records the scripts sent to it, and lets a caller post the messages the page's bridge
// (window.CefSharp.PostMessage in MyWebWindow's index.html) would post.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HtmlAgilityPack;
using MyWebWindow.Misc;
using MyWebWindow.Native;
using MyWebWindow.Utils;
using Newtonsoft.Json;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace MyWebWindow.WinformsCef
{
    public class CefBrowserControl : TextBox, IBrowser
    {
        private readonly JsLogger _jsLogger;
        private string _html;

        public CefBrowserControl()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Vertical;
            if (!string.IsNullOrEmpty(LogJavaScriptDir))
                _jsLogger = new JsLogger(LogJavaScriptDir);
        }

        public static bool ShowDevTools { get; set; }

        public static string LogJavaScriptDir { get; set; }

        public static bool TryCatchEval { get; set; }

        public event EventHandler<JavaScriptEventEventArgs> JavaScriptEvent;

        public event EventHandler<PopupEventArgs> Popup;

        public string Url { get; private set; }

        // Every script evaluated, in order.
        public List<string> Scripts { get; } = new List<string>();

        // What a script returns; without it every script returns null.
        public Func<string, string> ScriptResult { get; set; }

        public void LoadHtml(string html)
        {
            _jsLogger?.LogHtml(html);
            _html = html;
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            foreach (var node in doc.DocumentNode.Descendants().Where(n => n.Name == "script" || n.Name == "style").ToArray())
                node.Remove();
            var body = doc.DocumentNode.SelectSingleNode("//body") ?? doc.DocumentNode;
            var lines = body.Descendants().OfType<HtmlTextNode>().Select(t => HtmlEntity.DeEntitize(t.Text).Trim()).Where(l => l.Length > 0);
            Text = string.Join(Environment.NewLine, lines);
            // The page's bridge posts "load" once the page has loaded.
            PostMessage("{\"type\":\"load\"}");
        }

        public string EvaluateJavaScript(string func)
        {
            if (TryCatchEval)
                func = JsUtils.WrapTryCatch(func);
            _jsLogger?.LogOut(func);
            Scripts.Add(func);
            return ScriptResult?.Invoke(func);
        }

        // One message from the page: EventData as JSON, e.g. {"type":"_callback","innerId":"ok","payload":"{}"}.
        public void PostMessage(string json)
        {
            _jsLogger?.LogIn(json);
            JavaScriptEvent?.Invoke(this, new JavaScriptEventEventArgs(JsonConvert.DeserializeObject<EventData>(json)));
        }

        // The page asks to open url in a new window; false when a handler cancelled it.
        public bool OpenPopup(string url)
        {
            var e = new PopupEventArgs(url);
            Popup?.Invoke(this, e);
            return !e.Cancel;
        }

        public string SaveHtml()
        {
            return _html;
        }

        public void Navigate(string uri)
        {
            Url = uri;
            Text = uri;
        }
    }
}
