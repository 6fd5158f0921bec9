/*
 * Extends the thumbnail profile with a nested hook-state icon profile, an offset for that icon,
 * and a cutout thickness that defaults to 2.
 */
using IXRIRIX.Common.Graphics.Primitives;


namespace IXRIRIX.Presentation.Misc
{
    public class HookStateThumbnailImageProfile : ThumbnailImageProfile
    {
        public HookStateThumbnailImageProfile()
        {
        }

        /// <summary>
        /// Copies the four base thumbnail settings from p, while the icon profile, the offset and
        /// the cutout thickness keep their defaults.
        /// </summary>
        public HookStateThumbnailImageProfile(ThumbnailImageProfile p) : this()
        {
            this.ImageSize = p.ImageSize;
            this.DrawBorder = p.DrawBorder;
            this.BorderColor = p.BorderColor;
            this.BorderWidth = p.BorderWidth;
        }

        public HookStateImageProfile HookStateIcon { get; } = new HookStateImageProfile();

        public UcPointF HookStateOffset { get; set; }

        public float CutoutThinkness { get; set; } = 2;

        public override string ToString()
        {
            return base.ToString() + $"{this.HookStateOffset} {this.HookStateIcon}";
        }
    }
}
