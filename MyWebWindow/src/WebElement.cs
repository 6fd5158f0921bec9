/*
 * A handle on page elements identified by a selector within a WebWindow; every member forwards to
 * the window with the stored selector, so nothing is cached and each read goes back to the window.
 */
using MyWebWindow.Extensions;

namespace MyWebWindow
{
    public class WebElement
    {
        public WebWindow Parent { get; }
        public string Selector { get; }

        public WebElement(WebWindow parent, string selector)
        {
            Parent = parent;
            Selector = selector;
        }

        public string StringValue
        {
            get => Parent.GetValue(Selector);
            set => Parent.SetValue(Selector, value);
        }

        public string Text
        {
            get => Parent.GetText(Selector);
            set => Parent.SetText(Selector, value);
        }

        /// <summary>
        /// Shorthand for GetCss and SetCss with the background-color property.
        /// </summary>
        public string BackgroundColor
        {
            get => GetCss("background-color");
            set => SetCss("background-color", value);
        }

        public void RemoveClass(string className)
        {
            Parent.RemoveClass(Selector, className);
        }

        public void AddClass(string className)
        {
            Parent.AddClass(Selector, className);
        }

        public void SetCss(string prop, string value)
        {
            Parent.SetCss(Selector, prop, value);
        }

        public string GetCss(string prop)
        {
            return Parent.GetCss(Selector, prop);
        }

        public void SetAttr(string attr, string value)
        {
            Parent.SetAttr(Selector, attr, value);
        }

        public string GetAttr(string attr)
        {
            return Parent.GetAttr(Selector, attr);
        }

        /// <summary>
        /// Splits the class attribute on spaces and drops empty entries: "btn  active" gives
        /// ["btn", "active"], and an empty Class gives an empty array.
        /// </summary>
        public string[] Classes => Class.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// A null from GetAttr becomes an empty string, so Classes never splits null.
        /// </summary>
        public string Class => Parent.GetAttr(Selector, "class") ?? string.Empty;

        /// <summary>
        /// Both overloads differ only in the delegate type they accept, and pass the selector and
        /// the three flags, each false by default, to the window.
        /// </summary>
        public void RegisterEventHandler(string eventType, WebWindow.EventHandlerDelegate1 dlg,
            bool stopPropagation = false,
            bool preventDefault = false,
            bool capture = false)
            => Parent.RegisterEventHandler(Selector, eventType, dlg, stopPropagation, preventDefault, capture);

        public void RegisterEventHandler(string eventType, WebWindow.EventHandlerDelegate0 dlg,
            bool stopPropagation = false,
            bool preventDefault = false,
            bool capture = false)
            => Parent.RegisterEventHandler(Selector, eventType, dlg, stopPropagation, preventDefault, capture);
    }
}
