using System;
using System.Collections.Generic;
using MyWebWindow;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    // Select box widget: Items are its data source, Value the selected item's value.
    public class DxComboBoxWrapper : BaseDxWrapper
    {
        ComboBoxItem[] _items;
        string _value;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public DxComboBoxWrapper(string name = "combobox", string dxClass = "dxSelectBox",
            string type = "SelectBox", XContentWidth width = XContentWidth.Normal)
            : base(name, dxClass, type, width)
        {
        }

        public ComboBoxItem[] Items
        {
            get => _items;
            set
            {
                _items = value;
                if (Element != null)
                    Element.DataSource = value;
            }
        }

        public string Value
        {
            get => Element.IfNull(() => _value, e => e.GetValue<string>());
            set => Element.IfNull(() => _value = value, e => e.SetValue(value));
        }

        protected override void PopulateConfig(Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["items"] = Items;
            cfg["value"] = Value;
        }

        public override void Attach(WebWindow parent)
        {
            base.Attach(parent);
            RegisterCallback(parent, "valuechanged", e => ValueChanged?.Invoke(this, new ValueChangedEventArgs(e.Payload.Value<string>("value"))));
        }
    }
}
