/*
 * Wraps a drop-down button. Text and items go into the config at creation, and text and items
 * written after Attach go to the widget. The widget's item-click callback hands the clicked item's
 * value to OnItemClicked.
 */
using System;
using MyWebWindow;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxDropDownButtonWrapper : BaseDxWrapper
    {
        public Action<string> OnItemClicked;
        public bool IsTextTranslated { get; set; } = true;
        ComboBoxItem[] _items;
        string _text;

        public DxDropDownButtonWrapper(XContentWidth width = XContentWidth.Small)
            : base("dropdown_button", "dxDropDownButton", "Dropdown", width)
        {
        }

        public string Text
        {
            get => Element.IfNull(() => _text, e => e.Text);
            // Translated on assignment, according to IsTextTranslated.
            set => Element.IfNull(() => _text = value.Translate(IsTextTranslated),
                e => e.Text = value.Translate(IsTextTranslated));
        }

        public ComboBoxItem[] Items
        {
            get => _items;
            set
            {
                // The field is kept even when attached, because the getter returns it rather than
                // reading the widget.
                _items = value;
                if (Element != null)
                    Element.DataSource = value;
            }
        }

        protected override void PopulateConfig(System.Collections.Generic.Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["text"] = Text;
            cfg["items"] = Items;
        }

        public override void Attach(WebWindow parent)
        {
            base.Attach(parent);

            // The handle name is Id + "_dropdown_button_itemclick"; the payload's "value" entry is
            // passed on as a string.
            RegisterCallback(parent, "itemclick", e =>
            {
                var v = e.Payload.Value<string>("value");
                OnItemClicked?.Invoke(v);
            }); 
            
        }
    }
}
