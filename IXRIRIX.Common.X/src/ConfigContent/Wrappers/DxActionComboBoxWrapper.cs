/*
 * Extends the combo box with an action button. The button's text goes into the config as
 * "buttonText", and Attach binds the button as "#Id_button" and routes its click callback to
 * OnClick.
 */
using System;
using MyWebWindow;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxActionComboBoxWrapper : DxComboBoxWrapper
    {
        Guid _callbackId;
        string _buttonText;
        public DxWebElement ButtonElement { get; private set; }

        public string ButtonText
        {
            // Once attached, the text is read from the button's text option.
            get => ButtonElement.IfNull(() => _buttonText, e => e.Text);
            // The text is translated when set, following IsButtonTextTranslated as it is at that
            // moment.
            set => ButtonElement.IfNull(() => _buttonText = value.Translate(IsButtonTextTranslated),
                e => e.Text = value.Translate(IsButtonTextTranslated));
        }

        public Action OnClick { get; set; }
        public bool IsButtonTextTranslated { get; set; } = true;

        public DxActionComboBoxWrapper(XContentWidth width = XContentWidth.Large)
            : base("combobox", "dxSelectBox", "ActionSelectBox", width)
        {
        }

        protected override void PopulateConfig(System.Collections.Generic.Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["buttonText"] = ButtonText;
        }

        public override void Attach(WebWindow parent)
        {
            base.Attach(parent);

            ButtonElement = parent.DxButton("#" + Id + "_button");
            // The custom variant skips the Name prefix, so the handle is Id + "_button_click"; it
            // is recorded so that Detach unregisters it.
            RegisterCustomCallback(parent, "button_click", e =>
            {
                // Clicks are ignored when OnClick is not set.
                OnClick?.Invoke();
            });
        }
    }
}
