using System;
using System.Globalization;

namespace IXRIRIX.Common.Graphics.Primitives
{
    [Serializable]
    public struct UcRectF
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public UcRectF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float Left => X;
        public float Top => Y;
        public float Right => X + Width;
        public float Bottom => Y + Height;
        public UcPointF Center => new UcPointF(X + Width / 2, Y + Height / 2);
        public UcSizeF Size => new UcSizeF(Width, Height);

        public UcRectF Inflate(float x, float y) => new UcRectF(X - x, Y - y, Width + 2 * x, Height + 2 * y);

        public bool Contains(float x, float y) => x >= Left && x < Right && y >= Top && y < Bottom;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height);
    }
}
