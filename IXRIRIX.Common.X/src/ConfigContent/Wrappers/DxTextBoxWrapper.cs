using System;
using System.Collections.Generic;
using MyWebWindow;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    // Text box widget; the value lives in the field until Attach, then in the widget's "value" option.
    public class DxTextBoxWrapper : BaseDxWrapper
    {
        string _value;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public DxTextBoxWrapper(string name = "textbox", string dxClass = "dxTextBox",
            XContentWidth width = XContentWidth.Normal, string type = "TextBox")
            : base(name, dxClass, type, width)
        {
        }

        public string Value
        {
            get => Element.IfNull(() => _value, e => e.GetValue<string>());
            set => Element.IfNull(() => _value = value, e => e.SetValue(value));
        }

        protected override void PopulateConfig(Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["value"] = Value;
        }

        public override void Attach(WebWindow parent)
        {
            base.Attach(parent);
            RegisterCallback(parent, "valuechanged", e => ValueChanged?.Invoke(this, new ValueChangedEventArgs(e.Payload.Value<string>("value"))));
        }
    }
}
