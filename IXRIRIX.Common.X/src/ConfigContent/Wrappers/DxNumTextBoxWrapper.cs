/*
 * Wraps a number box. Its format, minimum and maximum live in fields before Attach and in the
 * widget's "format", "min" and "max" options afterwards.
 */
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxNumTextBoxWrapper : DxTextBoxWrapper
    {
        double _min, _max;
        /// <summary>
        /// Min and Max start at 0, so both bounds are 0 unless they are set.
        /// </summary>
        string _format = "#0";
        
        public DxNumTextBoxWrapper(XContentWidth width = XContentWidth.Normal)
            : base("numtextbox", "dxNumberBox", width, "NumTextBox")
        {
        }

        public string Format
        {
            get => Element.IfNull(() => _format, element => element.GetOption<string>("format"));
            set => Element.IfNull(() => _format = value, element => element.SetOption("format", value));
        }

        public double Min
        {
            get => Element.IfNull(() => _min, element => element.GetOption<double>("min"));
            set => Element.IfNull(() => _min = value, element => element.SetOption("min", value));
        }

        public double Max
        {
            get => Element.IfNull(() => _max, element => element.GetOption<double>("max"));
            set => Element.IfNull(() => _max = value, element => element.SetOption("max", value));
        }

        protected override void PopulateConfig(System.Collections.Generic.Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            // The config names differ from the widget options ("minValue" versus "min"), and
            // ToString uses the current culture, so 2.5 can become "2,5".
            cfg["minValue"] = Min.ToString();
            cfg["maxValue"] = Max.ToString();
            cfg["format"] = Format;
        }
    }
}
