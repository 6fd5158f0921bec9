/*
 * Hosts a WebKit view that serves as a window's IBrowser. It loads HTML or URLs and runs
 * JavaScript synchronously by pumping the run loop until WebKit reports a result. Messages that
 * page script posts to the macListener handler become JavaScriptEvent notifications. It is also
 * its own navigation and UI delegate: it raises Popup for navigations that have no target frame,
 * answers file pickers with an open panel, and maps Command shortcuts to editing commands in the
 * page. DevTools and LogJavaScriptDir are read at construction, and TryCatchEval on each
 * evaluation.
 */
using System;
using System.Runtime.Versioning;

using AppKit;

using CoreGraphics;

using Foundation;

using MyWebWindow.Extensions;
using MyWebWindow.Misc;
using MyWebWindow.Native;
using MyWebWindow.Utils;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WebKit;

namespace MyWebWindow.Mac;

/// <summary>
/// MacBrowser. A WebView.
/// </summary>
public class MacBrowser : WKWebView, IBrowser, IWKScriptMessageHandler, IWKUIDelegate, IWKNavigationDelegate
{
    /// <summary>
    /// Prefers the URL that DecidePolicy recorded for the last main-frame navigation, and falls
    /// back to the view's own Url until such a navigation happens.
    /// </summary>
    string IBrowser.Url => _currentUrl ?? Url?.ToString();
    string _currentUrl;
    private const string ListenerName = "macListener";
    private readonly JsLogger _jsLogger;

    // Async evaluation is used from macOS 11.4 on
    private static readonly bool UseAsyncEval;

    static MacBrowser()
    {
        var ver = NSProcessInfo.ProcessInfo.OperatingSystemVersion;
        // Version(11, 04) equals 11.4, so 11.4 or 12.0 selects task-based evaluation, while 11.3
        // selects the callback form.
        UseAsyncEval = new Version((int)ver.Major, (int)ver.Minor) >= new Version(11, 04);
    }
    public static string LogJavaScriptDir { get; set; }
    public static bool TryCatchEval { get; set; }
    public static bool DevTools { get; set; }

    /// <summary>
    /// The view starts at a 1x1 frame; a host that sets it as an autoresizing content view gives it
    /// its real size.
    /// </summary>
    public MacBrowser() : base(new CGRect(0, 0, 1, 1), new WKWebViewConfiguration()
    {
        Preferences = new WKPreferences
        {
            JavaScriptEnabled = true
        }
    })
    {
        if (DevTools)
        {
            // Enables the WebKit inspector by setting a preference key by name, only when DevTools
            // was true at construction.
            Configuration.Preferences.SetValueForKey(NSObject.FromObject(true), new NSString("developerExtrasEnabled"));
        }
        // Page script reaches DidReceiveScriptMessage by posting to
        // window.webkit.messageHandlers.macListener.
        Configuration.UserContentController.AddScriptMessageHandler(this, ListenerName);

        NavigationDelegate = this;
        UIDelegate = this;
        if (!string.IsNullOrEmpty(LogJavaScriptDir))
        {
            _jsLogger = new JsLogger(LogJavaScriptDir);
        }
    }

    /// <summary>
    /// Returning true lets the click that activates an inactive window also reach the page.
    /// </summary>
    public override bool AcceptsFirstMouse(NSEvent theEvent)
    {
        return true;
    }

    public event EventHandler<JavaScriptEventEventArgs> JavaScriptEvent;

    public event EventHandler<PopupEventArgs> Popup;

    [Export("webView:runOpenPanelWithParameters:initiatedByFrame:completionHandler:")]
    public void RunOpenPanel(WKWebView webView, WKOpenPanelParameters parameters, WKFrameInfo frame, Action<NSUrl[]> completionHandler)
    {
        using (var panel = new NSOpenPanel())
        {
            panel.CanChooseFiles = true;
            panel.CanChooseDirectories = false;
            // RunModal returns 1 for OK; any other result reports an empty selection, so the
            // page's picker is still completed.
            if (panel.RunModal() == 1)
            {
                completionHandler(panel.Urls);
            }
            else
            {
                completionHandler([]);
            }
        }
    }

    [Export("webView:didFailProvisionalNavigation:withError:")]
    public void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
    {
    }

    [Export("webView:createWebViewWithConfiguration:forNavigationAction:windowFeatures:")]
    public WKWebView CreateWebView(WKWebView webView, WKWebViewConfiguration configuration, WKNavigationAction navigationAction, WKWindowFeatures windowFeatures)
    {
        // Returning null means WebKit creates no new web view for the request.
        return null;
    }

    [Export("webView:decidePolicyForNavigationAction:decisionHandler:")]
    public void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
    {
        // A null target frame marks a request for a new window, such as a target _blank link.
        // Popup subscribers decide the outcome: setting Cancel stops the navigation, and otherwise
        // it is allowed.
        if (navigationAction.TargetFrame == null)
        {
            PopupEventArgs eventArgs = new PopupEventArgs(navigationAction.Request.Url.ToString());
            Popup?.Invoke(this, eventArgs);
            decisionHandler(eventArgs.Cancel ? WKNavigationActionPolicy.Cancel : WKNavigationActionPolicy.Allow);
        }
        else
        {
            decisionHandler(WKNavigationActionPolicy.Allow);
            // Only navigations in the main frame update the URL reported through IBrowser.Url.
            if (navigationAction.TargetFrame.MainFrame)
            {
                _currentUrl = navigationAction.Request.Url?.ToString();
            }
        }
    }

    [Export("webView:decidePolicyForNavigationResponse:decisionHandler:")]
    public void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler)
    {
        decisionHandler(WKNavigationResponsePolicy.Allow);
    }

    public override bool PerformKeyEquivalent(NSEvent theEvent)
    {
        // Lowercasing lets Command with Shift still match the cases below. Keys not listed, or
        // pressed without Command, return false, so AppKit continues its normal handling.
        var key = theEvent.Characters.ToLower();

        if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
        {
            switch (key)
            {
                case "z":
                    // Each shortcut runs through the synchronous EvaluateJavaScript, so the key
                    // handler waits until the page command has run.
                    EvaluateJavaScript("document.execCommand('undo');");
                    return true;
                case "a":
                    // Select-all acts only on a focused input element; elsewhere the expression
                    // short-circuits and nothing is selected.
                    EvaluateJavaScript("document.activeElement && document.activeElement instanceof HTMLInputElement && document.activeElement.select();");
                    return true;
                case "c":
                    EvaluateJavaScript("document.execCommand('copy');");
                    return true;
                case "v":
                    // Paste inserts plain pasteboard text into a focused input, text area or
                    // editable element. The text passes through JavaScriptEncode before it is
                    // placed inside the single-quoted literal. An empty pasteboard still returns
                    // true, so the key is consumed.
                    var clipText = NSPasteboard.GeneralPasteboard.GetStringForType(NSPasteboard.NSPasteboardTypeString);
                    if (!string.IsNullOrEmpty(clipText))
                    {
                        var js = "document.activeElement && (document.activeElement instanceof HTMLInputElement || document.activeElement instanceof HTMLTextAreaElement || document.activeElement.isContentEditable) && document.execCommand('insertText', !1, '" +
                                 clipText.JavaScriptEncode() + "');";
                        EvaluateJavaScript(js);
                    }
                    return true;
                case "x":
                    EvaluateJavaScript("document.execCommand('cut');");
                    return true;
            }
        }

        return false;
    }
    #region IWKScriptMessageHandler

    public void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
    {
        // A missing or empty body is dropped. Otherwise the body is logged, when a logger exists,
        // and deserialized into EventData; invalid JSON makes JsonConvert throw here.
        var data = message.Body?.ToString();
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        _jsLogger?.LogIn(data);
        EventData eventData = JsonConvert.DeserializeObject<EventData>(data);
        JavaScriptEvent?.Invoke(this, new JavaScriptEventEventArgs(eventData));
    }
    #endregion

    /// <summary>
    /// Runs a script and blocks the caller by pumping the current run loop until WebKit answers.
    /// Errors become exceptions, NSNull becomes null, and any other value is returned as its
    /// ToString text. Results are set on the main thread, so the wait loop expects to run there.
    /// </summary>
    public string EvaluateJavaScript(string func)
    {
        _jsLogger?.LogOut(func);
        object result = null;
        var finished = false;
        if (TryCatchEval) // run and catch javascript errors
        {
            // The wrapped script lets the TryCatchEval check below detect a JSON object whose type
            // is "_error".
            func = JsUtils.WrapTryCatch(func);
        }
        // synchronous wait in native code are more clean and responsive than setValue in JS ...
        if (UseAsyncEval)
        {
            // The continuation may run on a thread-pool thread; it hands the result to the main
            // thread, which wakes the loop below.
            EvaluateJavaScriptAsync(func).ContinueWith(c => BeginInvokeOnMainThread(() =>
                {
                    if (c.IsFaulted)
                    {
                        result = c.Exception;
                    }
                    else
                    {
                        result = c.Result;
                    }
                    finished = true;
                }));
        }
        else
        {
            EvaluateJavaScript(func, (obj, err) =>
            {
                if (err == null)
                {
                    result = obj;
                }
                else
                {
                    result = err;
                }
                finished = true;
            });
        }
        // RunUntil returns after each input source it processes, and the flag is checked again.
        // The callbacks that set finished are delivered through this same loop.
        while (!finished)
        {
            NSRunLoop.Current.RunUntil(NSRunLoopMode.Default, NSDate.DistantFuture);
        }

        // An NSError comes from the callback path and an Exception from a faulted task. Both
        // become a plain Exception; the second keeps the innermost message and keeps the original
        // as the inner exception.
        if (result is NSError error)
        {
            throw new Exception(error.ToString());
        }

        if (result is Exception exception)
        {
            throw new Exception(exception.GetBaseException().Message, exception);
        }

        if (result is NSNull)
        {
            return null;
        }

        var s = result?.ToString();
        // Text that parses as a JSON object with type "_error" is logged indented and thrown as
        // its JSON text. Text that is not JSON is swallowed by the catch and returned unchanged,
        // so {"type":"_error"} throws while hello is returned.
        if (TryCatchEval && !string.IsNullOrEmpty(s))
        {
            string exceptionText = null;
            try
            {
                var jsonResult = JToken.Parse(s);
                if (jsonResult is JObject result2 && string.Equals("_error", result2.Value<string>("type")))
                {
                    _jsLogger?.LogError(func, jsonResult.ToString(Newtonsoft.Json.Formatting.Indented));
                    exceptionText = jsonResult.ToString();
                }
            }
            catch
            {
            }
            if (exceptionText != null)
            {
                throw new Exception(exceptionText);
            }
        }

        return s;
    }

    public void LoadHtml(string html)
    {
        _jsLogger?.LogHtml(html);
        // The bundle path is passed as a directory URL, so relative references in the HTML resolve
        // against the app bundle folder.
        LoadHtmlString(html, new NSUrl(NSBundle.MainBundle.BundlePath, true));
    }
    public string SaveHtml()
    {
        return "";
    }
    public void Navigate(string uri)
    {
        // The string is used as given; the load is asynchronous and passes through DecidePolicy
        // like page navigations.
        var request = new NSUrlRequest(new NSUrl(uri));
        LoadRequest(request);
    }
}
