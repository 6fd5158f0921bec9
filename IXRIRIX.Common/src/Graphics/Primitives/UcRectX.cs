using System;

namespace IXRIRIX.Common.Graphics.Primitives
{
    // A rectangle given by its edges; with IsYFlipped the y axis grows upwards, so Top is above Bottom numerically.
    [Serializable]
    public struct UcRectX
    {
        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
        public bool IsYFlipped { get; }

        public UcRectX(float left, float top, float right, float bottom, bool isYFlipped)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            IsYFlipped = isYFlipped;
        }

        public float Width => Right - Left;
        public float Height => Math.Abs(Bottom - Top);

        public bool Contains(float x, float y)
        {
            var minY = Math.Min(Top, Bottom);
            var maxY = Math.Max(Top, Bottom);
            return x >= Left && x <= Right && y >= minY && y <= maxY;
        }
    }
}
