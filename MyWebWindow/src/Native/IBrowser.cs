using System;

namespace MyWebWindow.Native
{
    /// <summary>
    /// Kernel of the WebWindow
    /// </summary>
    public interface IBrowser
    {
        /// <summary>
        /// Returns the Uri of the current loaded document.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// (async) Load textual html string to the browser engine.
        /// </summary>
        /// <param name="html"></param>
        void LoadHtml(string html);

        /// <summary>
        /// Evaluate a provided JavaScript code in the current document.
        /// Best to call after Document Loaded event is called, because in some WebEngines it will be impossible to evaluate the code.
        /// </summary>
        /// <param name="func">Javascript code.</param>
        string EvaluateJavaScript(string func);

        /// <summary>
        /// Raised for events that come from the page's script.
        /// </summary>
        event EventHandler<JavaScriptEventEventArgs> JavaScriptEvent;
        event EventHandler<PopupEventArgs> Popup;

        /// <summary>
        /// Returns the current document as HTML.
        /// </summary>
        string SaveHtml();

        void Navigate(string uri);
    }
}
