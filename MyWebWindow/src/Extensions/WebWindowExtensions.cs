/*
 * Gives a WebWindow a DOM-style API by forwarding each call to a named JavaScript function through
 * Invoke or EvaluateJavaScript, passing selectors, names and values as arguments and returning the
 * script's string result. The JSON helpers parse that string with Newtonsoft, and InvokeMultiple
 * batches several calls into one evaluation.
 */
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MyWebWindow.Misc;
using MyWebWindow.Native;
using MyWebWindow.Utils;

// ReSharper disable once CheckNamespace
namespace MyWebWindow.Extensions
{
    public static partial class WebWindowExtensions
    {
        const string MacNull = "<null>";

        public static WebElement GetElement(this WebWindow w, string selector)
        {
            return new WebElement(w, selector);
        }

        /// <summary>
        /// This will freeze app
        /// </summary>
        /// <param name="w"></param>
        /// <param name="selector"></param>
        public static void WaitForImageLoaded(this WebWindow w, string selector)
        {
            // Pumps platform events between checks so the page can keep loading; the loop has no
            // timeout and ends only when IsImageLoaded returns true.
            do
            {
                Platform.Current.DoEvents();
            } while (!IsImageLoaded(w, selector));
        }

        public static void AppendCss(this WebWindow w, string newCss)
        {
            // Builds appendCss("...") with newCss escaped as a JavaScript string and runs it
            // inside a wrapper function, discarding the result.
            var act = new JsExpression("appendCss", newCss).WithJsonSerializationSettings(w.SerializerSettingsOrDefault);
            act.Invoke(w);
        }

        internal static void RegisterEventHandler(this WebWindow w, string selector, string eventType, string innerId,
            bool stopPropagation = false, bool preventDefault = false, bool capture = false)
        {
            var result = w.Invoke("registerEventHandler", selector, eventType, innerId, stopPropagation, preventDefault, capture);

            // A "<null>" string counts as no result, so it raises no error; any other non-empty
            // string is treated as the script's error message.
            if (result == MacNull) result = null;

            if (!string.IsNullOrEmpty(result))
                throw new JavaScriptException(result);
        }

        public static string GetText(this WebWindow w, string selector)
        {
            return w.Invoke("getText", selector);
        }

        public static string GetAttr(this WebWindow w, string selector, string attr)
        {
            return w.Invoke("getAttr", selector, attr);
        }

        public static string SetAttr(this WebWindow w, string selector, string attr, string value)
        {
            return w.Invoke("setAttr", selector, attr, value);
        }

        public static string GetCss(this WebWindow w, string selector, string prop)
        {
            return w.Invoke("getCss", selector, prop);
        }

        public static string SetCss(this WebWindow w, string selector, string prop, string value)
        {
            return w.Invoke("setCss", selector, prop, value);
        }

        public static void RemoveClass(this WebWindow w, string selector, string className)
        {
            w.Invoke("removeClass", selector, className);
        }

        public static void AddClass(this WebWindow w, string selector, string className)
        {
            w.Invoke("addClass", selector, className);
        }

        public static void SetText(this WebWindow w, string selector, string value)
        {
            w.Invoke("setText", selector, value);
        }

        public static string GetValue(this WebWindow w, string selector)
        {
            return w.Invoke("getValue", selector);
        }

        public static JToken InvokeAsJson(this WebWindow w, string method, params object[] parameters)
        {
            // JToken.Parse throws when the script returns text that is not JSON.
            return JToken.Parse(w.Invoke(method, parameters));
        }

        /// <summary>
        /// Performance friendly
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        public static string InvokeMultiple(this WebWindow w,
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object[]>> methods)
        {
            // Each pair becomes a method(args); statement, and all of them run inside one wrapper
            // function, so the page is reached once instead of once per call.
            var js =
                JsUtils.MultilineEvalFunction(
                    methods.Select(s => JsUtils.BuildInvokeStrWithSemicolon(w.SerializerSettingsOrDefault, s.Key, s.Value)));
            return w.EvaluateJavaScript(js);
        }

        public static JToken EvaluateJavaScriptAsJson(this WebWindow w, string js)
        {
            return JToken.Parse(w.EvaluateJavaScript(js));
        }

        public static void SetValue(this WebWindow w, string selector, object value)
        {
            w.Invoke("setValue", selector, value);
        }

        public static string AppendMultipleHtml(this WebWindow w, string targetId, System.Collections.Generic.IEnumerable<string> html)
        {
            // The HTML strings are serialized to JSON array text, which is then passed as one
            // string argument, so the script receives the array as JSON text.
            var htmlStr = JsonConvert.SerializeObject(html.ToArray());
            return w.Invoke("appendMultipleHtml", targetId, htmlStr);
        }

        public static string AppendHtml(this WebWindow w, string targetId, string html)
        {
            return w.Invoke("appendHtml", targetId, html);
        }

        public static string GetElementProperty(this WebWindow w, string elementId, string property)
        {
            // Only elementId is escaped, inside single quotes; property is appended after the dot
            // unchanged, so it can be any expression continuing from the element.
            return w.EvaluateJavaScript($"document.getElementById('{elementId.JavaScriptEncode()}').{property}");
        }

        public static Size GetBodySize(this WebWindow w)
        {
            // getContentSize must return a JSON array whose first two entries are width and
            // height; Value<int> converts each entry.
            var ret = (JArray) w.InvokeAsJson("getContentSize");
            return new Size(ret[0].Value<int>(), ret[1].Value<int>());//width height
        }
    }
}
