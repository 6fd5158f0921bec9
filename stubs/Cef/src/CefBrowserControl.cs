// Stand-in for the embedded Chromium (CEF) browser control: nothing is rendered. The page runs in jsdom under Node.js
// (host/page-host.js, one process per control): its scripts run, the scripts sent to it are evaluated there, and what
// its bridge posts (window.chrome.webview.postMessage in MyWebWindow's index.html) is raised as JavaScriptEvent.
// The control shows the page's text. Needs `node` on PATH and `npm ci --prefix stubs/Cef/host`.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MyWebWindow.Misc;
using MyWebWindow.Native;
using MyWebWindow.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyWebWindow.WinformsCef
{
    public class CefBrowserControl : TextBox, IBrowser
    {
        private static readonly TimeSpan AnswerTimeout = TimeSpan.FromSeconds(5);
        private static readonly JsonSerializerSettings AsciiJson = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
        private static readonly JsonSerializerSettings PlainJson = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        // The page hosts started, ended by the platform's Destroy as the engine's shutdown ends its processes.
        private static readonly ConcurrentBag<Process> Hosts = new ConcurrentBag<Process>();

        private readonly JsLogger _jsLogger;
        private readonly SynchronizationContext _uiContext;
        private readonly Process _node;
        private readonly BlockingCollection<JObject> _answers = new BlockingCollection<JObject>();
        private readonly object _requestLock = new object();
        private readonly StringBuilder _nodeErrors = new StringBuilder();
        private int _lastId;
        private int _textRefreshPending;
        private string _html;

        public CefBrowserControl()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Vertical;
            if (!string.IsNullOrEmpty(LogJavaScriptDir))
                _jsLogger = new JsLogger(LogJavaScriptDir);
            _uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            var script = Path.Combine(Path.GetDirectoryName(typeof(CefBrowserControl).Assembly.Location), "host", "page-host.js");
            var psi = new ProcessStartInfo("node", $"\"{script}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = Path.GetDirectoryName(script)
            };
            try
            {
                _node = Process.Start(psi);
                Hosts.Add(_node);
            }
            catch (Win32Exception e)
            {
                throw new InvalidOperationException("The browser stand-in needs Node.js: 'node' is not on PATH.", e);
            }
            _node.ErrorDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (_nodeErrors) _nodeErrors.AppendLine(e.Data);
                Console.Error.WriteLine("page-host: " + e.Data);
            };
            _node.BeginErrorReadLine();
            new Thread(ReadNode) { IsBackground = true, Name = "page-host" }.Start();
            if (!_answers.TryTake(out var ready, TimeSpan.FromSeconds(30)) || ready.Value<bool?>("ready") != true)
            {
                if (!_node.HasExited)
                    _node.Kill();
                throw new InvalidOperationException($"The browser stand-in's page host ({script}) did not start; " +
                                                    $"run `npm ci --prefix stubs/Cef/host`.{Environment.NewLine}{NodeErrors()}");
            }
        }

        public static bool ShowDevTools { get; set; }

        public static string LogJavaScriptDir { get; set; }

        public static bool TryCatchEval { get; set; }

        public event EventHandler<JavaScriptEventEventArgs> JavaScriptEvent;

        public event EventHandler<PopupEventArgs> Popup;

        public string Url { get; private set; }

        // Every script evaluated, in order.
        public List<string> Scripts { get; } = new List<string>();

        public void LoadHtml(string html)
        {
            _jsLogger?.LogHtml(html);
            _html = html;
            Send(new JObject { ["op"] = "load", ["html"] = html });
        }

        public string EvaluateJavaScript(string func)
        {
            if (TryCatchEval)
                func = JsUtils.WrapTryCatch(func);
            _jsLogger?.LogOut(func);
            Scripts.Add(func);
            var answer = Request(new JObject { ["op"] = "eval", ["script"] = func });
            var error = answer.Value<string>("error");
            if (error != null)
            {
                _jsLogger?.LogError(func, error);
                Console.Error.WriteLine($"page-host: script failed: {error}");
            }
            RefreshTextLater();
            return answer.Value<string>("result");
        }

        // One message from the page: EventData as JSON, e.g. {"type":"_callback","innerId":"ok","payload":"{}"}.
        public void PostMessage(string json)
        {
            _jsLogger?.LogIn(json);
            var e = new JavaScriptEventEventArgs(JsonConvert.DeserializeObject<EventData>(json));
            if (e.EventData.Type == "load")
                ShowPageText();
            JavaScriptEvent?.Invoke(this, e);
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

        internal static void EndHosts()
        {
            foreach (var host in Hosts)
                if (!host.HasExited)
                    host.Kill();
        }

        protected override void Dispose(bool disposing)
        {
            // A request under way (a click that closes the window) gets its answer before the page host ends.
            if (disposing)
                lock (_requestLock)
                    if (!_node.HasExited)
                        _node.Kill();
            base.Dispose(disposing);
        }

        // Answers go to the waiting request; the page's posts are raised later on the UI thread, never inside a wait.
        private void ReadNode()
        {
            string line;
            while ((line = _node.StandardOutput.ReadLine()) != null)
            {
                var msg = JsonConvert.DeserializeObject<JObject>(line, PlainJson);
                if (msg["ev"] != null)
                    _uiContext.Post(_ => PostMessage(msg.Value<string>("ev")), null);
                else
                    _answers.Add(msg);
            }
            _answers.Add(new JObject { ["exited"] = true });
        }

        private JObject Request(JObject cmd)
        {
            lock (_requestLock)
            {
                var id = ++_lastId;
                cmd["id"] = id;
                Send(cmd);
                var until = DateTime.UtcNow + AnswerTimeout;
                while (_answers.TryTake(out var answer, until - DateTime.UtcNow > TimeSpan.Zero ? until - DateTime.UtcNow : TimeSpan.Zero))
                {
                    if (answer["exited"] != null)
                        throw new InvalidOperationException($"The browser stand-in's page host exited.{Environment.NewLine}{NodeErrors()}");
                    // A late answer to an earlier request that timed out is dropped.
                    if (answer.Value<int?>("id") == id)
                        return answer;
                }
                throw new TimeoutException($"The page did not answer within {AnswerTimeout.TotalSeconds} s: {cmd}");
            }
        }

        private void Send(JObject cmd)
        {
            lock (_requestLock)
            {
                _node.StandardInput.WriteLine(JsonConvert.SerializeObject(cmd, AsciiJson));
                _node.StandardInput.Flush();
            }
        }

        // Scripts change the page: its text is read again once the UI thread is free.
        private void RefreshTextLater()
        {
            if (Interlocked.Exchange(ref _textRefreshPending, 1) == 0)
                _uiContext.Post(_ =>
                {
                    _textRefreshPending = 0;
                    if (!IsDisposed)
                        ShowPageText();
                }, null);
        }

        private void ShowPageText()
        {
            Text = Request(new JObject { ["op"] = "text" }).Value<string>("result")?.Replace("\n", Environment.NewLine);
        }

        private string NodeErrors()
        {
            lock (_nodeErrors) return _nodeErrors.ToString();
        }
    }
}
