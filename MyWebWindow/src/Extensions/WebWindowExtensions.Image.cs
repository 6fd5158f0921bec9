using MyWebWindow.Utils;

namespace MyWebWindow.Extensions
{
    public static partial class WebWindowExtensions
    {
        // True once the first image matching the selector has finished loading with real content.
        public static bool IsImageLoaded(this WebWindow w, string selector)
        {
            var js = JsUtils.MultilineEvalFunction(
                $"var i = document.querySelector(\"{selector.JavaScriptEncode()}\"); return String(!!(i && i.complete && i.naturalWidth > 0));");
            return w.EvaluateJavaScript(js) == "true";
        }
    }
}
