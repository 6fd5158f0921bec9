/*
 * Wraps a button widget and raises Clicked from its click callback. Its text is kept in a field
 * until Attach and on the widget afterwards.
 */
using System;
using MyWebWindow;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxButtonWrapper : BaseDxWrapper
    {
        string _text;
        public event EventHandler Clicked;

        public string Text
        {
            get => Element.IfNull(() => _text, e => e.Text);
            set
            {
                // Translated on assignment, so IsTextTranslated must already hold the wanted
                // value.
                var t = IsTextTranslated ? value.Translate() : value;
                Element.IfNull(() => _text = t, e => e.Text = t);
            }
        }

        public bool IsTextTranslated { get; set; } = true;

        public DxButtonWrapper(string name = "button", string dxClass = "dxButton", string type = "Button", 
            XContentWidth width = XContentWidth.Small)
            : base(name, dxClass, type, width)
        {
        }

        protected override void PopulateConfig(System.Collections.Generic.Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["text"] = Text;
        }

        public override void Attach(WebWindow w)
        {
            base.Attach(w);
            // With the default name the handle is Id + "_button_click"; when Clicked is null, the
            // null-conditional skips the call.
            RegisterCallback(w, "click", _ => Clicked?.Raise(this));
        }
    }
}
