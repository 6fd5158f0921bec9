/*
 * Converts a UcColor to NSColor by passing its R, G, B and A components straight through.
 */
using AppKit;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Mac.Extensions
{
	public static class UcColorExtensions
	{
		public static NSColor ToNsColor(this UcColor c)
		{
			return NSColor.FromRgba(c.R, c.G, c.B, c.A);
		}
	}
}
