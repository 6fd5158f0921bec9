/*
 * Progress bar wrapper whose Min, Max, Value and Indeterminate properties read and write private
 * fields while Element is null, and the element's options otherwise. PopulateConfig adds these
 * four properties to the config dictionary after the base entries. Indeterminate and Value share
 * the single "value" option, where false means indeterminate.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxProgressBarWrapper : BaseDxWrapper
    {
        private int _min;
        private int _value;
        private bool _ind;
        /// <summary>
        /// Max defaults to 100 and Min to 0, so the range is 0 to 100 before anything is set.
        /// </summary>
        private int _max = 100;

        public DxProgressBarWrapper(string name = "progress", string dxClass = "dxProgressBar",
            string type = "Progress",
            XContentWidth width = XContentWidth.Normal) : base(name, dxClass, type, width)
        {
        }

        protected override void PopulateConfig(Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            cfg["min"] = Min;
            cfg["max"] = Max;
            cfg["value"] = Value;
            cfg["indeterminate"] = Indeterminate;
        }

        public bool Indeterminate
        {
            // True only when the "value" option reads "false" in any letter case; a number there
            // means determinate.
            get { return Element.IfNull(() => _ind, e => e.GetOption<string>("value").Equals("false", StringComparison.OrdinalIgnoreCase)); }
            set
            {
                Element.IfNull(() => _ind = value, e =>
                {
                    // Setting true stores false in "value"; setting false writes back _value, the
                    // field copy, not a number the element may hold.
                    if (value)
                        e.SetOption("value", false);
                    else
                        e.SetOption("value", _value);
                });
            }
        }

        public int Value
        {
            get
            {
                return Element.IfNull(() => _value, e =>
                {
                    int parsed;
                    // A non-numeric option, such as "false" while indeterminate, fails TryParse
                    // and yields int.MinValue.
                    return int.TryParse(e.GetOption<string>("value"), out parsed) ? parsed : int.MinValue;
                });
            }
            set { Element.IfNull(() => _value = value, e => e.SetOption("value", value)); }
        }

        public int Max
        {
            get { return Element.IfNull(() => _max, e => e.GetOption<int>("max")); }
            set { Element.IfNull(() => _max = value, e => e.SetOption("max", value)); }
        }

        public int Min
        {
            get { return Element.IfNull(() => _min, e => e.GetOption<int>("min")); }
            set { Element.IfNull(() => _min = value, e => e.SetOption("min", value)); }
        }
    }
}
