using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Default.Utils;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default
{
    public class DefaultImage : IImage
    {
        private LockBitmap _lock;

        public Bitmap Bitmap { get; }
        public ImageFormat Format { get; }
        public IGraphicsEngine Graphics { get; }

        public DefaultImage(Bitmap bitmap, IGraphicsEngine graphics, ImageFormat format)
        {
            Bitmap = bitmap;
            Graphics = graphics;
            Format = format;
        }

        public int Width => Bitmap.Width;
        public int Height => Bitmap.Height;

        public IPaint CreatePaint() => new DefaultPaint(System.Drawing.Graphics.FromImage(Bitmap));

        // Pixel access goes through LockBitmap between BeginEdit and EndEdit, else through the bitmap itself.
        public void BeginEdit()
        {
            if (_lock != null) return;
            _lock = new LockBitmap(Bitmap);
            _lock.LockBits();
        }

        public void EndEdit()
        {
            _lock?.UnlockBits();
            _lock = null;
        }

        public UcColor GetPixel(int x, int y) => (_lock != null ? _lock.GetPixel(x, y) : Bitmap.GetPixel(x, y)).ToUcColor();

        public void SetPixel(int x, int y, UcColor color)
        {
            if (_lock != null) _lock.SetPixel(x, y, color.ToColor());
            else Bitmap.SetPixel(x, y, color.ToColor());
        }

        // Saves in the source format when GDI+ can encode it, else as PNG.
        public void Save(Stream ms)
        {
            var format = SaveFormat();
            Bitmap.Save(ms, format);
        }

        public RawImage ToRawImage()
        {
            using (var ms = new MemoryStream())
            {
                var format = SaveFormat();
                Bitmap.Save(ms, format);
                return new RawImage(ms.ToArray(), format.GetMimeType());
            }
        }

        private ImageFormat SaveFormat()
        {
            return Format.Equals(ImageFormat.Jpeg) || Format.Equals(ImageFormat.Gif) || Format.Equals(ImageFormat.Bmp) ? Format : ImageFormat.Png;
        }

        public object Clone() => new DefaultImage(new Bitmap(Bitmap), Graphics, Format);

        public void Dispose()
        {
            EndEdit();
            Bitmap.Dispose();
        }
    }
}
