/*
 * Turns a UcRectF into an SKRect, which is built from left, top, right and bottom edges.
 */
using SkiaSharp;

using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Graphics.Skia.Extensions
{
	public static class RectExtensions
	{
		public static SKRect ToSkRect(this UcRectF r)
		{
			return new SKRect(r.X, r.Y, r.Right, r.Bottom);
		}
	}
}
