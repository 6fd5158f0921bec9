/*
 * Label wrapper whose Text lives in a field while Element is null and in the element's text
 * otherwise.
 */
using System.Collections.Generic;
using MyWebWindow;
using MyWebWindow.Extensions;
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class LabelWrapper : BaseWrapper
    {
        private string _text;

        public string Text
        {
            get { return Element.IfNull(() => _text, e => e.Text); }
            set { Element.IfNull(() => _text = value, e => e.Text = value); }
        }

        public LabelWrapper() : base("Label", XContentWidth.Normal)
        {
        }

        protected override void PopulateConfig(Dictionary<string, object> cfg)
        {
            base.PopulateConfig(cfg);
            // Text is read through the property, so an attached label reports its live text, which
            // is translated before it goes into the config.
            cfg["text"] = Text.Translate();
        }

        protected override WebElement AttachElement(WebWindow parent)
        {
            // The selector is the Id plus "_text", so Id "lbl1" gives "#lbl1_text".
            return parent.GetElement("#" + Id + "_text");
        }
    }
}
