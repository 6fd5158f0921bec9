/*
 * Converts UcRectF to RectangleF and Rectangle to UcRectF by copying position and size field by
 * field.
 */
using System.Drawing;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class RectExtensions
    {
        public static RectangleF ToRectangleF(this UcRectF r) => new RectangleF(r.X, r.Y, r.Width, r.Height);
        public static UcRectF ToUcRectF(this Rectangle r) => new UcRectF(r.X, r.Y, r.Width, r.Height);
    }
}
