/*
 * Draws an image stretched into a target rectangle, using the whole image as the source.
 */
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Extensions
{
    public static class PaintExtensions
    {
        public static void DrawWholeImage(this IPaint paint, IImage img, UcRectF rect)
        {
            // The source rectangle spans the image's full Width and Height, so the image is scaled
            // to fit rect.
            paint.DrawImage(img, new UcRectF(0, 0, img.Width, img.Height), rect);
        }
    }
}
