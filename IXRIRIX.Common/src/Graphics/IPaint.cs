using System;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics
{
    public interface IPaint : IDisposable
    {
        bool HighQuality { get; set; }
        void Clear(UcColor color);
        void FillEllipse(IBrush brush, UcRectF rect);
        void DrawEllipse(IPen pen, UcRectF rect);
        void FillRectangle(IBrush brush, UcRectF rect);
        void FillRoundedRectangle(IBrush brush, UcRectF rect, int radius);
        void DrawRoundedRectangle(IPen pen, UcRectF rect, int radius);
        void FillPath(IBrush brush, IPath path);
        void DrawLine(IPen pen, UcPointF p1, UcPointF p2);
        void DrawString(string text, IBrush brush, IFont font, UcPointF point, GraphicsAlignment hAlign, GraphicsAlignment vAlign);
        void DrawImage(IImage image, UcRectF srcRect, UcRectF destRect);
        void DrawImageUnscaled(IImage image, UcPointF location);
        void SetClip(IPath path);
        void ResetClip();
    }
}
