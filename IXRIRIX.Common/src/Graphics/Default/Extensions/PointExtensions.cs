/*
 * Converts between UcPointF and System.Drawing points. Conversion to Point truncates toward zero,
 * so (2.7, -1.5) becomes (2, -1).
 */
using System.Drawing;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class PointExtensions
    {
        public static Point ToPoint(this UcPointF ucPoint)
            => new Point((int)ucPoint.X, (int)ucPoint.Y);

        public static PointF ToPointF(this UcPointF ucPoint)
            => new PointF(ucPoint.X, ucPoint.Y);

        public static UcPointF ToUcPointF(this Point ucPoint)
            => new UcPointF(ucPoint.X, ucPoint.Y);
    }
}
