/*
 * Pixel-level and resizing helpers for IImage. They cover an alpha mask taken from a second
 * image's brightness, a column-by-column pixel walk, cropping to the centred square and
 * aspect-preserving scaling. The helpers that create images draw into a new blank image from the
 * source's Graphics through a disposable paint object.
 */
using System;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Extensions
{
    public static class ImageExtensions
    {
        public static void ApplyAlphaMask(this IImage bmp, IImage alphaMaskImage)
        {
            if (bmp.Width != alphaMaskImage.Width || bmp.Height != alphaMaskImage.Height)
                throw new InvalidOperationException("Masks!");
            // Both images stay in edit mode for the whole loop, and the finally block ends editing
            // on both even if a pixel call throws.
            try
            {
                bmp.BeginEdit();
                alphaMaskImage.BeginEdit();
                for (int xx = 0; xx < bmp.Width; xx++)
                {
                    for (int yy = 0; yy < bmp.Height; yy++)
                    {
                        var clr = bmp.GetPixel(xx, yy);
                        var clrAlpha = alphaMaskImage.GetPixel(xx, yy);
                        // Brighter mask pixels give lower alpha: white (255,255,255) gives 0
                        // (fully transparent), black gives 255, and grey (120,120,120) gives 255 -
                        // 120 = 135.
                        byte newAlpha = (byte)(255 - (clrAlpha.R + clrAlpha.G + clrAlpha.B) / 3);
                        bmp.SetPixel(xx, yy, UcColor.FromArgb(newAlpha, clr.R, clr.G, clr.B));
                    }
                }
            }
            finally
            {
                bmp.EndEdit();
                alphaMaskImage.EndEdit();
            }
        }
        /// <summary>
        /// Calls func column by column: x is the outer loop and y runs from top to bottom for each
        /// x.
        /// </summary>
        public static void WalkPixels(this IImage img, Action<int, int> func)
        {
            for (int xx = 0; xx < img.Width; xx++)
            {
                for (int yy = 0; yy < img.Height; yy++)
                {
                    func(xx, yy);
                }
            }
        }
        public static IImage ExtractMiddleSquare(this IImage img)
        {
            // The square side is the shorter dimension; for a 300x200 image s is 200, and the
            // centred square is offset 50 along the longer side.
            int s = Math.Min(img.Width, img.Height);
            var dest = img.Graphics.CreateBlankImage(s, s);
            using (var p = dest.CreatePaint())
            {
                p.Clear(UcColor.Transparent);
                p.HighQuality = true;
                UcRectF destRect;
                if (img.Width > img.Height)
                {
                    var rem = ((float)img.Width - s) * 0.5f;
                    destRect = new UcRectF(rem, 0, s, s);
                }
                else
                {
                    var rem = ((float)img.Height - s) * 0.5f;
                    destRect = new UcRectF(0, rem, s, s);
                }
                p.DrawImage(img,
                    destRect,
                    new UcRectF(0, 0, dest.Width, dest.Height));
            }

            return dest;
        }
        public static IImage ResizeToFit(this IImage img, int width, int height, UcColor? clearColor = null)
        {
            // Using the smaller ratio keeps the aspect ratio and fits both bounds: 400x200 into
            // 100x100 gives a scale of 0.25 and a 100x50 result. A scale above 1 enlarges the
            // image, and the int casts truncate fractions.
            float scaleFactor = Math.Min((float)width / img.Width, (float)height / img.Height);
            var w = (int)(img.Width * scaleFactor);
            var h = (int)(img.Height * scaleFactor);
            // When the size would not change, a clone is returned so the caller always gets a
            // separate image.
            if (w == img.Width && h == img.Height)
            {
                return (IImage)img.Clone();
            }
            var dest = img.Graphics.CreateBlankImage(w, h);
            using (var paint = dest.CreatePaint())
            {
                paint.HighQuality = true;
                if (clearColor.HasValue)
                {
                    paint.Clear(clearColor.Value);
                }
                paint.DrawWholeImage(img, new UcRectF(0, 0, w, h));
            }
            return dest;
        }
    }
}
