/*
 * Holds the size used to draw add-in images, defaulting to UcSizeF.Size16.
 */
using IXRIRIX.Common.Graphics.Primitives;


namespace IXRIRIX.Presentation.Misc
{
    public class AddinImageProfile
    {
        public UcSizeF Size { get; set; } = UcSizeF.Size16;
    }
}
