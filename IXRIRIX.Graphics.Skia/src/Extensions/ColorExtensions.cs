/*
 * Converts colors both ways between SkiaSharp's SKColor and the shared UcColor, copying the alpha,
 * red, green and blue channels unchanged.
 */
using SkiaSharp;

using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Graphics.Skia.Extensions
{
	public static class ColorExtensions
	{
		public static UcColor ToUcColor(this SKColor color)
		{
			return UcColor.FromArgb(
				color.Alpha,
				color.Red,
				color.Green,
				color.Blue);
		}

		public static SKColor ToSkColor(this UcColor color)
		{
			return new SKColor(color.R, color.G, color.B, color.A);
		}
	}
}
