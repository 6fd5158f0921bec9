/*
 * Adds a button with text, an icon and a Clicked event to the text box. The text and icon only
 * reach the page through the config, so setting them after CreateElement does not change the page.
 */
using System;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxActionTextBoxWrapper : DxTextBoxWrapper
    {
        string _buttonText;
        string _buttonIcon;

        public DxActionTextBoxWrapper(XContentWidth width = XContentWidth.Small) 
            : base("textbox", "dxTextBox", width, "ActionTextBox")
        {
        }

        public string ButtonText
        {
            get => _buttonText;
            // Translation is applied on assignment, using IsButtonTextTranslated as it is then.
            set => _buttonText = value.Translate(IsButtonTextTranslated);
        }

        public string ButtonIcon
        {
            get => _buttonIcon;
            set => _buttonIcon = value;
        }

        public event EventHandler Clicked;
        public bool IsButtonTextTranslated { get; set; } = true;

        protected override void PopulateConfig(System.Collections.Generic.Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["buttonText"] = ButtonText;
            cfg["buttonIcon"] = ButtonIcon;
        }

        public override void Attach(MyWebWindow.WebWindow parent)
        {
            base.Attach(parent);
            // The handle name is Id + "_button_click", and it is recorded for Detach to
            // unregister.
            RegisterCustomCallback(parent, "button_click", e => Clicked.Raise(this)); 
            
        }
    }
}
