using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default
{
    public class DefaultPaint : IPaint
    {
        private bool _highQuality;

        public System.Drawing.Graphics Graphics { get; }

        public DefaultPaint(System.Drawing.Graphics graphics)
        {
            Graphics = graphics;
        }

        public bool HighQuality
        {
            get => _highQuality;
            set
            {
                _highQuality = value;
                Graphics.SmoothingMode = value ? SmoothingMode.AntiAlias : SmoothingMode.Default;
                Graphics.InterpolationMode = value ? InterpolationMode.HighQualityBicubic : InterpolationMode.Default;
                Graphics.PixelOffsetMode = value ? PixelOffsetMode.HighQuality : PixelOffsetMode.Default;
                Graphics.TextRenderingHint = value ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            }
        }

        public void Clear(UcColor color) => Graphics.Clear(color.ToColor());

        public void FillEllipse(IBrush brush, UcRectF rect) => Graphics.FillEllipse(((DefaultBrush)brush).Brush, rect.ToRectangleF());

        public void DrawEllipse(IPen pen, UcRectF rect) => Graphics.DrawEllipse(((DefaultPen)pen).Pen, rect.ToRectangleF());

        public void FillRectangle(IBrush brush, UcRectF rect) => Graphics.FillRectangle(((DefaultBrush)brush).Brush, rect.ToRectangleF());

        public void FillRoundedRectangle(IBrush brush, UcRectF rect, int radius)
        {
            using (var path = RoundedRectangle(rect, radius))
                Graphics.FillPath(((DefaultBrush)brush).Brush, path);
        }

        public void DrawRoundedRectangle(IPen pen, UcRectF rect, int radius)
        {
            using (var path = RoundedRectangle(rect, radius))
                Graphics.DrawPath(((DefaultPen)pen).Pen, path);
        }

        public void FillPath(IBrush brush, IPath path) => Graphics.FillPath(((DefaultBrush)brush).Brush, ((DefaultPath)path).GraphicsPath);

        public void DrawLine(IPen pen, UcPointF p1, UcPointF p2) => Graphics.DrawLine(((DefaultPen)pen).Pen, p1.ToPointF(), p2.ToPointF());

        // point is the anchor; Near/Center/Far place the text right of, centred on, or left of / above, on, below it.
        public void DrawString(string text, IBrush brush, IFont font, UcPointF point, GraphicsAlignment hAlign, GraphicsAlignment vAlign)
        {
            if (string.IsNullOrEmpty(text)) return;
            using (var f = font.ToFont())
            using (var format = new StringFormat { Alignment = ToStringAlignment(hAlign), LineAlignment = ToStringAlignment(vAlign) })
                Graphics.DrawString(text, f, ((DefaultBrush)brush).Brush, point.ToPointF(), format);
        }

        public void DrawImage(IImage image, UcRectF srcRect, UcRectF destRect)
        {
            Graphics.DrawImage(((DefaultImage)image).Bitmap, destRect.ToRectangleF(), srcRect.ToRectangleF(), GraphicsUnit.Pixel);
        }

        public void DrawImageUnscaled(IImage image, UcPointF location)
        {
            Graphics.DrawImageUnscaled(((DefaultImage)image).Bitmap, location.ToPoint());
        }

        public void SetClip(IPath path) => Graphics.SetClip(((DefaultPath)path).GraphicsPath, CombineMode.Intersect);

        public void ResetClip() => Graphics.ResetClip();

        public void Dispose() => Graphics.Dispose();

        private static StringAlignment ToStringAlignment(GraphicsAlignment a)
            => a == GraphicsAlignment.Near ? StringAlignment.Near : a == GraphicsAlignment.Far ? StringAlignment.Far : StringAlignment.Center;

        private static GraphicsPath RoundedRectangle(UcRectF r, int radius)
        {
            var path = new GraphicsPath();
            var d = radius * 2f;
            if (d <= 0)
            {
                path.AddRectangle(r.ToRectangleF());
                return path;
            }
            path.AddArc(r.X, r.Y, d, d, 180, 90);
            path.AddArc(r.Right - d, r.Y, d, d, 270, 90);
            path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90);
            path.AddArc(r.X, r.Bottom - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
