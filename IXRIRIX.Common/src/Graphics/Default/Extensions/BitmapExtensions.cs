/*
 * Bitmap helpers built on GDI+ drawing. RotateImage draws an image rotated onto a canvas grown to
 * its bounding box, and Resize stretches an image to an exact pixel size; both return new bitmaps
 * the caller owns. ApplyAlphaMask rewrites alpha in place from a mask image, using LockBitmap,
 * which needs LockBits before pixel access and UnlockBits afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using IXRIRIX.Common.Graphics.Default.Utils;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    using Graphics = System.Drawing.Graphics;

    public static class BitmapExtensions
    {
        public static Bitmap RotateImage(this Bitmap image, float angle)
        {
            if (image == null) throw new ArgumentNullException(nameof(image));

            double w = image.Width;
            double h = image.Height;

            // Degrees become radians, and negative angles are wrapped by adding 2π, so -90 becomes
            // 3π/2.
            double rad = angle * Math.PI / 180d;
            while (rad < 0)
                rad += Math.PI * 2d;

            double w2, h2;
            // Both branches yield the rotated bounding box |cos|·W + |sin|·H by |sin|·W + |cos|·H,
            // but keep different partial terms for the corner points. For example, 30° on 100×50
            // gives w2=86.6, h2=50, w=43.3, h=25, so width is 111.6 and height is 93.3.
            if (rad >= 0 && rad < Math.PI / 2 || rad >= Math.PI && rad < Math.PI / 2 * 3)
            {
                w2 = Math.Abs(Math.Cos(rad)) * w;
                h2 = Math.Abs(Math.Sin(rad)) * w;
                w = Math.Abs(Math.Cos(rad)) * h;
                h = Math.Abs(Math.Sin(rad)) * h;
            }
            else
            {
                w2 = Math.Abs(Math.Sin(rad)) * h;
                h2 = Math.Abs(Math.Cos(rad)) * h;
                w = Math.Abs(Math.Sin(rad)) * image.Width;
                h = Math.Abs(Math.Cos(rad)) * image.Width;
            }

            double width = w2 + h;
            double height = w + h2;
            // Rounded up so the fractional extents fit, which makes 111.6×93.3 a 112×94 canvas.
            int widthi = (int)Math.Ceiling(width);
            int heighti = (int)Math.Ceiling(height);

            Bitmap rotatedBitmap = new Bitmap(widthi, heighti);
            using (Graphics g = Graphics.FromImage(rotatedBitmap))
            {
                Point[] points;

                // The three points receive the source's upper-left, upper-right and lower-left
                // corners, with coordinates truncated to int. In the 30° case they are (25,0),
                // (112,50) and (0,43), turning the image clockwise on screen.
                if (rad >= 0 && rad < Math.PI / 2)
                    points = new[]
                    {
                        new Point((int)h, 0),
                        new Point(widthi, (int)h2),
                        new Point(0, (int)w),
                    };
                else if (rad >= Math.PI / 2 && rad < Math.PI)
                    points = new[]
                    {
                        new Point(widthi, (int)h2),
                        new Point((int)w2, heighti),
                        new Point((int)h, 0)
                    };
                else if (rad >= Math.PI && rad < Math.PI / 2 * 3)
                    points = new[]
                    {
                        new Point((int)w2, heighti),
                        new Point(0, (int)w),
                        new Point(widthi, (int)h2)
                    };
                else
                    points = new[]
                    {
                        new Point(0, (int)w), new Point((int)h, 0), new Point((int)w2, heighti)
                    };

                // Canvas areas outside the rotated parallelogram are left undrawn.
                g.DrawImage(image, points);
            }

            return rotatedBitmap;
        }

        /// <summary>
        /// Stretches to exactly the given size without keeping the aspect ratio.
        /// </summary>
        public static Bitmap Resize(this Bitmap bmp, Size size,
            InterpolationMode interpolationMode = InterpolationMode.HighQualityBicubic,
            PixelOffsetMode pixelOffsetMode = PixelOffsetMode.Default)
        {
            // Keeps the source's pixel format (indexed formats become 32bpp ARGB, since they cannot
            // be drawn on) and DPI so that only the pixel size changes.
            Bitmap absoluteResizedImage = new Bitmap(size.Width, size.Height,
                (bmp.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : bmp.PixelFormat);
            absoluteResizedImage.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

            using (Graphics g = Graphics.FromImage(absoluteResizedImage))
            {
                g.InterpolationMode = interpolationMode;
                g.PixelOffsetMode = pixelOffsetMode;
                g.DrawImage(bmp, 0, 0, size.Width, size.Height);
            }

            return absoluteResizedImage;
        }

        public static void ApplyAlphaMask(this Bitmap bmp, Bitmap alphaMaskImage)
        {
            // Mask and target must have identical dimensions, since pixels are paired by
            // coordinate.
            if (bmp.Width != alphaMaskImage.Width || bmp.Height != alphaMaskImage.Height)
                throw new InvalidOperationException("Masks!");

            // Only 32bpp ARGB targets are accepted, because the loop writes an alpha channel.
            if (bmp.PixelFormat != PixelFormat.Format32bppArgb)
                throw new InvalidOperationException("PixelFormat!");

            using (LockBitmap lockBitmap = new LockBitmap(bmp))
            {
                using (LockBitmap lockBitmapImageMask = new LockBitmap(alphaMaskImage))
                {
                    // The finally block unlocks both bitmaps even when a pixel access throws.
                    try
                    {
                        lockBitmap.LockBits();
                        lockBitmapImageMask.LockBits();

                        for (int x = 0; x < lockBitmap.Width; x++)
                        {
                            for (int y = 0; y < lockBitmap.Height; y++)
                            {
                                var colorImage = lockBitmap.GetPixel(x, y);
                                var colorImageMask = lockBitmapImageMask.GetPixel(x, y);
                                // Alpha is 255 minus the mask's integer-averaged RGB, so white
                                // gives transparent and black gives opaque. For example, mask
                                // (200,100,0) averages to 100, giving alpha 155.
                                var newAlphaValue = (byte)(255 - (colorImageMask.R + colorImageMask.G + colorImageMask.B) / 3);
                                // Keeps the image's own RGB and ignores the mask's alpha.
                                var finalPixel = Color.FromArgb(newAlphaValue, colorImage);
                                lockBitmap.SetPixel(x, y, finalPixel);
                            }
                        }
                    }
                    finally
                    {
                        lockBitmap.UnlockBits();
                        lockBitmapImageMask.UnlockBits();
                    }
                }
            }
        }
    }
}
