using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default
{
    // GDI+ (System.Drawing) engine, used unless GraphicsEngine.Initialize installs another.
    public class DefaultGraphicsEngine : IGraphicsEngine
    {
        public IImage CreateImage(RawImage buffer)
        {
            using (var ms = new MemoryStream(buffer.Buffer))
            using (var img = Image.FromStream(ms))
                return new DefaultImage(new Bitmap(img), this, img.RawFormat);
        }

        public IImage CreateBlankImage(int w, int h) => new DefaultImage(new Bitmap(w, h, PixelFormat.Format32bppArgb), this, ImageFormat.Png);

        public IBrush CreateBrush(UcColor color) => new DefaultBrush(new SolidBrush(color.ToColor()));

        public IPen CreatePen(UcColor color, float thickness) => new DefaultPen(new Pen(color.ToColor(), thickness));

        public IPath CreatePath() => new DefaultPath(new GraphicsPath(FillMode.Alternate));

        public UcSizeF MeasureString(string text, IFont ucFont)
        {
            using (var bmp = new Bitmap(1, 1))
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            using (var font = ucFont.ToFont())
                return g.MeasureString(text, font).ToUcSize();
        }

        public IFont CreateFont(string family, string style, float fontSize) => new DefaultFont(family, style, fontSize);
    }
}
