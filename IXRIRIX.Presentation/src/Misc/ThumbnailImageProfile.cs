using IXRIRIX.Common.Graphics.Primitives;


namespace IXRIRIX.Presentation.Misc
{
    public class ThumbnailImageProfile
    {
        public UcSizeF ImageSize { get; set; } = new UcSizeF(1, 1);

        public bool DrawBorder { get; set; } = false;

        public UcColor BorderColor { get; set; } = UcColor.Gray;

        public float BorderWidth { get; set; }

        public override string ToString()
        {
            return $"{this.ImageSize} {this.DrawBorder} {this.BorderColor} {this.BorderWidth}";
        }
    }
}
