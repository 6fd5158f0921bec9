/*
 * Extends the add-in image profile with a background color, a border width and per-object
 * selectors that pick the border and fill colors.
 */
using IXRIRIX.Common.Graphics.Primitives;
using System;


namespace IXRIRIX.Presentation.Misc
{
    public class AddinActionImageProfile : AddinImageProfile
    {
        public UcColor BackColor { get; set; } = UcColor.Magenta;
        public Func<object,UcColor> BorderColorSelector { get; set; }
        public Func<object, UcColor> FillColorSelector { get; set; }

        public float BorderWidth { get; set; }
    }
}
