/*
 * Image helpers for aspect-preserving scaling, PNG encoding into a RawImage, building an Icon by
 * prefixing PNG bytes with a header, redrawing into another pixel format, and MIME lookup through
 * installed encoders. Most methods return new images owned by the caller. ChangePixelFormat can
 * hand back the very same instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    using Graphics = System.Drawing.Graphics;

    public static class ImageExtensions
    {
        public static Image ResizeToFit(this Image image, Size size,
            InterpolationMode interpolationMode = InterpolationMode.HighQualityBicubic,
            PixelOffsetMode pixelOffsetMode = PixelOffsetMode.Default, bool upscaleIfSizeIsSmaller = true)
        {
            // The smaller ratio is used so both sides fit: 400×200 into 100×100 gives min(0.25,
            // 0.5) = 0.25, so the result is 100×50.
            var factor = Math.Min(size.Width / (float)image.Width, size.Height / (float)image.Height);
            // When enlarging is disabled, an unscaled copy is returned instead of the original.
            if (factor > 1f && !upscaleIfSizeIsSmaller)
            {
                return new Bitmap(image);
            }

            // Scaled sides are truncated, not rounded.
            var scaledWidth = (int)(image.Width * factor);
            var scaledHeight = (int)(image.Height * factor);
            var scaledImage = new Bitmap(scaledWidth, scaledHeight);

            using (Graphics g = Graphics.FromImage(scaledImage))
            {
                g.InterpolationMode = interpolationMode;
                g.PixelOffsetMode = pixelOffsetMode;
                g.DrawImage(image,
                    new Rectangle(0, 0, scaledImage.Width, scaledImage.Height),
                    new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }

            return scaledImage;
        }

        public static RawImage ToRawImage(this Image img)
        {
            using (var stream = new MemoryStream())
            {
                // Always encoded as PNG, whatever the source's format; ToArray copies the bytes
                // before the stream is disposed.
                img.Save(stream, ImageFormat.Png);
                return new RawImage(stream.ToArray(), "image/png");
            }
        }

        public static Icon ToIcon(this Image img)
        {
            // Only square images are accepted, because a single size value is written for both
            // sides.
            if (img.Width != img.Height) throw new InvalidOperationException("Sizes don't match!");

            var size = img.Width;

            byte[] header = new byte[] { 0, 0, 1, 0, 1, 0, 0, 0, 0, 0, 1, 0, 24, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            // Copied into a Bitmap of the same size before encoding.
            using (var image = new Bitmap(img, size, size))
            {
                byte[] data;

                using (var imageStream = new MemoryStream())
                {
                    image.Save(imageStream, ImageFormat.Png);
                    imageStream.Position = 0;

                    data = imageStream.ToArray();
                }

                using (var iconStream = new MemoryStream())
                {
                    // The header stores size in one byte, so 256 or more is written as 0.
                    if (size >= 256)
                        size = 0;

                    header[6] = (byte)size; // width
                    header[7] = (byte)size; // height

                    // The PNG length is written as four little-endian bytes; for example, 70000
                    // gives 0x70, 0x11, 0x01, 0x00.
                    header[14] = (byte)(data.Length & 0xFF);
                    header[15] = (byte)(data.Length / 256);
                    header[16] = (byte)((data.Length >> 16) & 0xFF);
                    header[17] = (byte)((data.Length >> 24) & 0xFF);
                    // Byte 18 receives the header's own length, which is where the PNG bytes
                    // begin, since they are written directly after it.
                    header[18] = (byte)(header.Length);

                    iconStream.Write(header, 0, header.Length);
                    iconStream.Write(data, 0, data.Length);
                    iconStream.Position = 0;

                    return new Icon(iconStream);
                }
            }
        }

        public static Image ChangePixelFormat(this Image image, PixelFormat newFormat,
            bool disposeOriginalImage = false)
        {
            // The same instance comes back here and disposeOriginalImage is ignored, so callers
            // must not dispose both results.
            if (image.PixelFormat == newFormat)
                return image;

            Bitmap newImage = new Bitmap(image.Width, image.Height, newFormat);

            using (Graphics gr = Graphics.FromImage(newImage))
            {
                gr.DrawImage(image, new Rectangle(0, 0, newImage.Width, newImage.Height));
            }

            // The original is disposed only after it has been drawn into the new image.
            if (disposeOriginalImage)
                image.Dispose();

            return newImage;
        }

        public static string GetMimeType(this Image image)
        {
            // Uses RawFormat, which reflects the format the image was loaded from.
            return image.RawFormat.GetMimeType();
        }

        public static string GetMimeType(this ImageFormat imageFormat)
        {
            // First throws InvalidOperationException when no installed encoder matches the
            // format's GUID.
            return ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == imageFormat.Guid).MimeType;
        }
    }
}
