/*
 * Rectangle helpers: scaling by per-axis factors, finding the centre, and splitting an area into
 * four quadrants around its midpoint. Quadrants are numbered right-top, left-top, left-bottom,
 * right-bottom, with optional flipped Y and optionally unbounded outer edges. GetQuadrant tests a
 * point against the unbounded form of each quadrant in order 1 to 4.
 */
using System;
using System.Drawing;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class RectangleExtensions
    {
        public static RectangleF Downscale(this Rectangle rect, SizeF factor)
        {
            return new RectangleF(rect.Left / factor.Width, rect.Top / factor.Height, rect.Width / factor.Width, rect.Height / factor.Height);
        }

        public static Point GetCenter(this Rectangle rect)
        {
            // Integer division, so Left 0 and Width 5 put the centre X at 2.
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }

        public static RectangleF Upscale(this Rectangle rect, SizeF factor)
        {
            return new RectangleF(rect.Left * factor.Width, rect.Top * factor.Height, rect.Width * factor.Width, rect.Height * factor.Height);
        }

        public static int GetQuadrant(this Rectangle area, Point point, bool isYFlipped)
        {
            // With unbounded quadrants, points outside the area still get a quadrant; the lowest
            // matching number wins.
            for (int i = 1; i <= 4; i++)
            {
                if (GetQuadrantBounds(area, i, isYFlipped, true).Contains(point.X, point.Y))
                    return i;
            }

            // Returns 0 when no quadrant contains the point.
            return default;
        }

        public static UcRectX GetQuadrantBounds(this Rectangle area, int quadrant, bool isYFlipped, bool isInfinite = false)
        {
            var rect = area;
            // Midpoints are kept as floats, so Top 0 and Bottom 5 give 2.5.
            var ty = (rect.Top + rect.Bottom) / 2f;
            var lx = (rect.Left + rect.Right) / 2f;

            // With flipped Y, the edges swap so quadrants 1 and 2 sit at the larger Y value.
            var top = isYFlipped ? rect.Bottom : rect.Top;
            var bottom = isYFlipped ? rect.Top : rect.Bottom;

            // IsYFlipped because of Rect implementation
            switch (quadrant)
            {
                case 1: // right+top+lefty
                    // In unbounded mode, each outer edge becomes float.MinValue or float.MaxValue,
                    // with the vertical sign following isYFlipped.
                    return new UcRectX(lx, isInfinite ? isYFlipped ? float.MaxValue : float.MinValue : top,
                        isInfinite ? float.MaxValue : rect.Right, ty, isYFlipped);
                case 2: // left+top+righty
                    return new UcRectX(isInfinite ? float.MinValue : rect.Left, isInfinite ? isYFlipped ? float.MaxValue : float.MinValue : top, lx,
                        ty, isYFlipped);
                case 3: // left+bottom+righty
                    return new UcRectX(isInfinite ? float.MinValue : rect.Left, ty, lx, isInfinite ? isYFlipped ? float.MinValue : float.MaxValue : bottom,
                        isYFlipped);
                case 4: // right+bottom+lefty
                    return new UcRectX(lx, ty, isInfinite ? float.MaxValue : rect.Right,
                        isInfinite ? isYFlipped ? float.MinValue : float.MaxValue : bottom, isYFlipped);
                default:
                    // Quadrant numbers outside 1 to 4 throw ArgumentException.
                    throw new ArgumentException("Quadrant!");
            }
        }
    }
}
