/*
 * Wraps a native browser window and manages the page loaded into it. LoadHtml merges the caller's
 * head and body into a master template, rewrites resource references to URLs or data URIs through
 * the resource locator, and hands the result to the browser. JavaScript events are run through
 * ExecuteOnUiThread and routed by type. The load event registers attribute-bound handlers and
 * callbacks, raises Loaded and sets IsLoaded. _callback events go to callbacks grouped by id, and
 * other events go to handlers keyed by GUID handle. Drag callbacks and native size, location and
 * visibility events end in virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using MyWebWindow.Utils;
using Platform = MyWebWindow.Native.Platform;

namespace MyWebWindow
{
    public class WebWindow : IDisposable
    {
        static WebWindow()
        {
            DefaultSerializerSettings = new JsonSerializerSettings { Formatting = Formatting.None };
            DefaultSerializerSettings.Converters.Add(new StringEnumConverter());
            MasterIndex = ResourceLocator.RootResourceManager.GetString("Resources.index.html");
        }

        /// <summary>
        /// Both constructors take the resource folder from the platform root and subscribe to the
        /// native window's events through WireNativeWindow.
        /// </summary>
        public WebWindow(INativeWebWindow nativeWebWindow)
        {
            ResourceFolder = Platform.Current.RootFolder;
            NativeWebWindow = nativeWebWindow;
            WireNativeWindow();
        }

        public WebWindow(NativeWindowConfiguration? cfg = null)
        {
            ResourceFolder = Platform.Current.RootFolder;
            NativeWebWindow = Platform.Current.CreateWindow(this, cfg ?? new NativeWindowConfiguration());
            WireNativeWindow();
        }

        private void WireNativeWindow()
        {
            NativeWebWindow.Browser.JavaScriptEvent += BrowserOnJavaScriptEvent;
            NativeWebWindow.Browser.Popup += BrowserOnPopup;
            NativeWebWindow.Gone += NativeWebWindowOnGone;
            NativeWebWindow.Appeared += NativeWebWindowOnAppeared;
            NativeWebWindow.LocationChanged += NativeWebWindow_LocationChanged;
            NativeWebWindow.SizeChanged += NativeWebWindow_SizeChanged;
        }

        public static JsonSerializerSettings DefaultSerializerSettings { get; set; }

        public bool IsLoaded { get; private set; }

        public string ResourceFolder { get; set; }

        public JsonSerializerSettings? SerializerSettings { get; set; }

        /// <summary>
        /// A per-window setting overrides the shared static default for argument serialisation in
        /// Invoke.
        /// </summary>
        public JsonSerializerSettings SerializerSettingsOrDefault => SerializerSettings ?? DefaultSerializerSettings;

        private static readonly string MasterIndex;

        private const string BodyToken = "@Body";

        private const string HeadToken = "@Head";

        /// <summary>
        /// GUID handle from RegisterEventHandler mapped to its delegate. HandleEventHandler looks
        /// it up by the event's InnerId.
        /// </summary>
        private readonly Dictionary<string, Delegate> _eventHandlers = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Callback id (case-insensitive) mapped to GUID handle and delegate, so several callbacks
        /// can share one id and each can be removed by its handle.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Delegate>> _callbacks =
            new(StringComparer.OrdinalIgnoreCase);

        public event EventHandler? Loaded;

        private Point _dragStart = Point.Empty;
        private Point _dragLocation = Point.Empty;

        public string SaveHtml()
        {
            return NativeWebWindow.Browser.SaveHtml();
        }

        protected void LoadHtmlFromResource(string resource)
        {
            var res = LocateResource(resource);
            LoadHtml(res.Text ?? res.Encoding.GetString(res.Binary));
        }

        public string Invoke(string method, params object?[] parameters)
        {
            var func = Utils.JsUtils.BuildInvokeStrWithSemicolon(SerializerSettingsOrDefault, method, parameters);
            return EvaluateJavaScript(func);
        }

        public void LoadHtml(string html)
        {
            // IsLoaded is reset so WaitForLoaded waits for this page's load event. Byte-order
            // marks and zero-width spaces are trimmed from both ends.
            IsLoaded = false;
            var bootstrapped = BootstrapWindow(html.Trim(new[] { '\uFEFF', '\u200B' }));
            NativeWebWindow.Browser.LoadHtml(bootstrapped);
        }

        /// <summary>
        /// Searches every id's map and stops after the first removal. An unknown handle is ignored.
        /// </summary>
        public void UnregisterCallback(string handle)
        {
            foreach (var pair in _callbacks)
            {
                if (pair.Value.Remove(handle))
                    return;
            }
        }

        /// <summary>
        /// Only the four callback delegate types are accepted. The returned GUID handle is what
        /// UnregisterCallback takes.
        /// </summary>
        public string RegisterCallback(string id, Delegate d)
        {
            if (d is not CallbackDelegate0 and not CallbackDelegate1 and not MultipleCallbackDelegate0 and not MultipleCallbackDelegate1)
                throw new InvalidOperationException($"{d}");

            if (!_callbacks.TryGetValue(id, out var callbacks))
            {
                callbacks = new Dictionary<string, Delegate>();
                _callbacks[id] = callbacks;
            }

            var handle = Guid.NewGuid().ToString("N");
            callbacks[handle] = d;
            return handle;
        }

        /// <summary>
        /// Scans instance methods of any visibility, including inherited ones, that carry
        /// [Callback]. Each attribute yields one pair, using the method name when the attribute has
        /// no id. Binding is tried against the four delegate signatures in order, and any other
        /// signature throws. Because the iterator is lazy, that throw happens during enumeration.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, Delegate>> FindCallbacks<T>(T obj)
        {
            foreach (var m in obj.GetType().GetMethods(BindingFlags.NonPublic
                                                       | BindingFlags.Public
                                                       | BindingFlags.Instance
                                                       | BindingFlags.FlattenHierarchy)
                         .Select(s => new { Member = s, Attributes = s.GetCustomAttributes<CallbackAttribute>().ToArray() })
                         .Where(w => w.Attributes != null && w.Attributes.Length > 0))
            {
                foreach (var a in m.Attributes)
                {
                    var id = a.Id ?? m.Member.Name;
                    if (Delegate.CreateDelegate(typeof(CallbackDelegate0), obj, m.Member, false) is CallbackDelegate0 a0)
                        yield return new KeyValuePair<string, Delegate>(id, a0);
                    else if (Delegate.CreateDelegate(typeof(CallbackDelegate1), obj, m.Member, false) is CallbackDelegate1 a1)
                        yield return new KeyValuePair<string, Delegate>(id, a1);
                    else if (Delegate.CreateDelegate(typeof(MultipleCallbackDelegate0), obj, m.Member, false) is MultipleCallbackDelegate0 m0)
                        yield return new KeyValuePair<string, Delegate>(id, m0);
                    else if (Delegate.CreateDelegate(typeof(MultipleCallbackDelegate1), obj, m.Member, false) is MultipleCallbackDelegate1 m1)
                        yield return new KeyValuePair<string, Delegate>(id, m1);
                    else
                        throw new InvalidOperationException(id);
                }
            }
        }

        private void RegisterStaticCallbacks()
        {
            foreach (var pair in FindCallbacks(this))
                RegisterCallback(pair.Key, pair.Value);
        }

        /// <summary>
        /// Methods are bound to the given component, or to this window when none is passed. Only
        /// methods carrying [EventHandler] produce registrations, one per attribute. A
        /// parameterless method binds to EventHandlerDelegate0; otherwise EventHandlerDelegate1 is
        /// attempted and throws if it does not fit.
        /// </summary>
        private void RegisterStaticEventHandlers(WebComponent? component = null)
        {
            var obj = component ?? (object)this;
            var funcs = obj.GetType().GetMethods(BindingFlags.NonPublic
                                                    | BindingFlags.Public
                                                    | BindingFlags.Instance
                                                    | BindingFlags.FlattenHierarchy)
                .Select(s => new { Member = s, Attributes = s.GetCustomAttributes<EventHandlerAttribute>().ToArray() })
                .Where(w => w.Attributes != null);

            foreach (var meth in funcs)
            foreach (var attr in meth.Attributes)
            {
                var dlg0 = Delegate.CreateDelegate(typeof(EventHandlerDelegate0), obj, meth.Member, false);

                Delegate dlg;
                if (dlg0 != null)
                    dlg = dlg0;
                else
                    dlg = Delegate.CreateDelegate(typeof(EventHandlerDelegate1), obj, meth.Member);

                RegisterEventHandler(attr.Selector, attr.EventType, dlg, attr.StopPropagation, attr.PreventDefault, attr.Capture);
            }
        }

        public delegate void CallbackDelegate0();

        public delegate void CallbackDelegate1(EventData d);

        public delegate void EventHandlerDelegate0();

        public delegate void EventHandlerDelegate1(EventData d);

        public delegate bool MultipleCallbackDelegate0();

        public delegate bool MultipleCallbackDelegate1(EventData d);

        /// <summary>
        /// The new handle is sent to the page along with the selector, event type and flags.
        /// HandleEventHandler finds the delegate when an event's InnerId equals this handle.
        /// </summary>
        public string RegisterEventHandler(string selector, string eventType, Delegate dlg, bool stopPropagation = false, bool preventDefault = false, bool capture = false)
        {
            var handle = Guid.NewGuid().ToString("N");
            WebWindowExtensions.RegisterEventHandler(this, selector, eventType, handle, stopPropagation, preventDefault, capture);
            _eventHandlers.Add(handle, dlg);
            return handle;
        }

        public string EvaluateJavaScript(string func)
        {
            return NativeWebWindow.Browser.EvaluateJavaScript(func);
        }

        public void Close()
        {
            NativeWebWindow.Close();
        }

        public void ExecuteOnUiThread(Action a)
        {
            NativeWebWindow.ExecuteOnUiThread(a);
        }

        /// <summary>
        /// Pumps platform events between 10 ms sleeps until the load event sets IsLoaded. There is
        /// no timeout.
        /// </summary>
        public void WaitForLoaded()
        {
            while (!IsLoaded)
            {
                Platform.Current.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void ShowModal()
        {
            NativeWebWindow.ShowModal();
        }

        public virtual void Show()
        {
            NativeWebWindow.Show();
        }

        public INativeWebWindow NativeWebWindow { get; }

        public void AddComponents(IEnumerable<WebComponent> components)
        {
            // Each component is bootstrapped once, up front, and indexed by Id. Duplicate Ids make
            // ToDictionary throw.
            var list = components.Select(s => new { Html = s.Bootstrap(this), Component = s }).ToDictionary(d => d.Component.Id, s => s);

            // Each component's ParentComponentId, when set, is its only dependency in the sort.
            var sorted = list.Keys.TopologicalSort(key =>
            {
                var item = list[key];
                return !string.IsNullOrEmpty(item.Component.ParentComponentId)
                    ? new[] { item.Component.ParentComponentId }
                    : Array.Empty<string>();
            }, false).ToArray();

            // GroupBy keeps the sorted order within each target, so each target element receives
            // all its components' HTML in one append.
            foreach (var g in sorted.Select(key => list[key]).GroupBy(g => g.Component.TargetId))
                this.AppendMultipleHtml(g.Key, g.Select(i => i.Html));
        }

        public virtual void CaptureConsoleLog()
        {
            Invoke("captureConsoleLog");
        }

        public void SetDraggable(string selector, bool stopPropagationForInputs = true)
        {
            Invoke("setDraggable", selector);
        }

        public void SizeToContent()
        {
            var s = this.GetBodySize();
            NativeWebWindow.ContentSize = new Size(s.Width, s.Height).ScalingAware();
        }

        protected virtual string BootstrapWindow(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            var dict = new Dictionary<string, string>();

            var head = doc.DocumentNode.SelectSingleNode("//head");
            dict[HeadToken] = head?.InnerHtml;
            head?.Remove();

            var body = doc.DocumentNode.SelectSingleNode("//body")?.OuterHtml;
            dict[BodyToken] = body;

            var orig = HtmlUtils.ReplacePlaceholders(MasterIndex, token => dict.TryGetValue(token, out var d) ? d : null!);

            orig = HtmlUtils.ReplaceBackgroundUrls(orig, UrlFixer);

            doc.LoadHtml(orig);
            doc.FixUrls(UrlFixer);
            orig = doc.DocumentNode.OuterHtml;
            return orig;
        }

        protected Resource? LocateResource(string res)
        {
            return ResourceLocator.LocateResource(this, res);
        }

        /// <summary>
        /// Returns null when nothing is found, which makes ReplaceBackgroundUrls keep the original
        /// reference. Resources flagged as URLs return their Url, and the rest are inlined as data
        /// URIs. CSS has its own url(...) references resolved recursively through this method
        /// before being encoded with its MIME type.
        /// </summary>
        internal string? UrlFixer(string arg)
        {
            var res = ResourceLocator.LocateResource(this, arg);
            if (res == null)
                return null;

            if (res.IsUrl)
                return res.Url;

            if (res.MimeType != null && res.IsTextMimeType)
            {
                var str = res.GetStringRepresentation();
                if (res.MimeType.StartsWith("text/css", StringComparison.OrdinalIgnoreCase))
                    return HtmlUtils.ToDataUri(HtmlUtils.ReplaceBackgroundUrls(str, UrlFixer), res.MimeType);
            }

            return res.ToDataUri();
        }

        [Callback("consoleLog")]
        protected virtual void OnConsoleLog(EventData e)
        {
        }

        /// <summary>
        /// Moves the window by the mouse's travel since dragstart. For example, mouse (100,100) and
        /// window (50,50) at start, with the mouse now at (130,90), give dx 30, dy -10 and a window
        /// location of (80,40).
        /// </summary>
        [Callback("dragmove")]
        protected virtual void OnDragMove()
        {
            var currentLocation = Platform.Current.MouseLocation;
            var dx = currentLocation.X - _dragStart.X;
            var dy = currentLocation.Y - _dragStart.Y;
            var newPoint = new Point(_dragLocation.X + dx, _dragLocation.Y + dy);
            NativeWebWindow.Location = newPoint;
        }

        [Callback("dragend")]
        protected virtual void OnDragEnd()
        {
        }

        /// <summary>
        /// Both positions are captured together so every later move is relative to one snapshot.
        /// </summary>
        [Callback("dragstart")]
        protected virtual void OnDragStart()
        {
            _dragStart = Platform.Current.MouseLocation;
            _dragLocation = NativeWebWindow.Location;
        }

        protected virtual void OnGone()
        {
        }

        protected virtual void OnJavaScriptEvent(JavaScriptEventEventArgs e)
        {
            if (PreHandle(e))
                return;
            HandleEventHandler(e);
        }

        private void HandleCallback(JavaScriptEventEventArgs e)
        {
            if (!_callbacks.TryGetValue(e.EventData.InnerId, out var col))
                return;

            // Iterates a copy so callbacks may register or unregister during dispatch. A void
            // callback ends dispatch after it runs. A bool callback ends it only by returning
            // true; otherwise the next one for the id runs.
            foreach (var g in col.Values.ToArray())
            {
                if (g is CallbackDelegate0 a0)
                {
                    a0();
                    return;
                }

                if (g is CallbackDelegate1 a1)
                {
                    a1(e.EventData);
                    return;
                }

                if (g is MultipleCallbackDelegate0 m0 && m0())
                    return;
                if (g is MultipleCallbackDelegate1 m1 && m1(e.EventData))
                    return;
            }
        }

        private void HandleEventHandler(JavaScriptEventEventArgs e)
        {
            if (!_eventHandlers.TryGetValue(e.EventData.InnerId, out var dlg))
                return;

            if (dlg is EventHandlerDelegate0 a0)
                a0();
            else if (dlg is EventHandlerDelegate1 a1)
                a1(e.EventData);
        }

        private bool PreHandle(JavaScriptEventEventArgs e)
        {
            // DOMContentLoaded is consumed without action. OnLoaded runs before IsLoaded is set,
            // so WaitForLoaded returns only after registration and the Loaded event. A page error
            // is thrown as DocumentErrorException.
            switch (e.EventData.Type)
            {
                case "DOMContentLoaded":
                    return true;
                case "load":
                    OnLoaded(e);
                    IsLoaded = true;
                    return true;
                case "_callback":
                    HandleCallback(e);
                    return true;
                case "error":
                    throw new DocumentErrorException(e.EventData.Message!);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs on every load event, so each page load registers the attribute-bound handlers and
        /// callbacks again under new handles.
        /// </summary>
        protected virtual void OnLoaded(JavaScriptEventEventArgs e)
        {
            RegisterStaticEventHandlers();
            RegisterStaticCallbacks();
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnAppeared()
        {
        }

        protected virtual void OnPopup(PopupEventArgs e)
        {
        }

        private void BrowserOnPopup(object? sender, PopupEventArgs e)
        {
            OnPopup(e);
        }

        private void BrowserOnJavaScriptEvent(object? sender, JavaScriptEventEventArgs e)
        {
            // All JavaScript event handling, including PreHandle and thrown page errors, runs
            // inside ExecuteOnUiThread.
            ExecuteOnUiThread(() => OnJavaScriptEvent(e));
        }

        private void NativeWebWindow_SizeChanged(object? sender, EventArgs e)
        {
            OnSizeChanged();
        }

        protected virtual void OnSizeChanged()
        {
        }

        private void NativeWebWindow_LocationChanged(object? sender, EventArgs e)
        {
            OnLocationChanged();
        }

        protected virtual void OnLocationChanged()
        {
        }

        private void NativeWebWindowOnAppeared(object? sender, EventArgs e)
        {
            OnAppeared();
        }

        private void NativeWebWindowOnGone(object? sender, EventArgs e)
        {
            OnGone();
        }

        /// <summary>
        /// Disposes the native window only when it implements IDisposable.
        /// </summary>
        public virtual void Dispose()
        {
            if (NativeWebWindow is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
