/*
 * Describes how a hook-state icon is drawn: its size, a gray border color by default, a border
 * width of 1, and when the border is drawn, which defaults to Always.
 */
using IXRIRIX.Common.Graphics.Primitives;


namespace IXRIRIX.Presentation.Misc
{
    public class HookStateImageProfile
    {
        public enum DrawBorderMode
        {
            Never,
            Always,
            OnlyWhenEmpty
        }

        public UcSizeF ImageSize { get; set; }

        public UcColor BorderColor { get; set; } = UcColor.Gray;

        public DrawBorderMode DrawBorder { get; set; } = DrawBorderMode.Always;

        public float BorderWidth { get; set; } = 1;

        public override string ToString()
        {
            return $"{this.ImageSize} {this.BorderColor} {this.DrawBorder} {this.BorderWidth}";
        }
    }
}
