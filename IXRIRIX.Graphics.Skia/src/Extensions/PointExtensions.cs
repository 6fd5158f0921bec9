/*
 * Converts float points both ways between SkiaSharp's SKPoint and the shared UcPointF, copying X
 * and Y unchanged.
 */
using SkiaSharp;

using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Graphics.Skia.Extensions
{
	public static class PointExtensions
	{
		public static SKPoint ToSKPoint(this UcPointF ucPoint)
		{
			return new SKPoint(ucPoint.X, ucPoint.Y);
		}
		
		public static UcPointF ToUcPointF(this SKPoint ucPoint)
		{
			return new UcPointF(ucPoint.X, ucPoint.Y);
		}
	}
}
