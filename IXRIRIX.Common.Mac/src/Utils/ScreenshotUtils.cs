/*
 * Captures screen contents as PNG bytes. A screen index or a rectangle becomes a CGImage capture,
 * which NSBitmapImageRep encodes and the code copies into a managed RawImage.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Mac.Utils
{
	public static class ScreenshotUtils
	{
		/// <summary>
		/// Returns the index of the first screen whose frame holds the point, excluding the right
		/// and bottom edges, or 0 if none does. For example, with frames starting at x 0 and x
		/// 1440, x = 1440 falls on screen 1.
		/// </summary>
		public static int GetWindowNumber(int x, int y)
		{
			for (int i = 0; i < NSScreen.Screens.Length; i++)
			{
				var scr = NSScreen.Screens[i];
				if (x >= scr.Frame.Left && x < scr.Frame.Right &&
				    y >= scr.Frame.Top && y < scr.Frame.Bottom)
					return i;
			}

			return 0;
		}

		public static RawImage TakeScreenShot(int screenNum = 0)
		{
			// An index outside NSScreen.Screens throws.
			var screenRect = NSScreen.Screens[screenNum];

			return TakeScreenShot(new UcRectF(
				(float) screenRect.Frame.Left, (float) screenRect.Frame.Top,
				(float) screenRect.Frame.Width, (float) screenRect.Frame.Height));
		}

		public static RawImage TakeScreenShot(UcRectF region)
		{
			var rect = new CGRect(region.Left, region.Top, region.Width, region.Height);
			using (var screenshot = CGImage.ScreenImage(GetWindowNumber((int) region.Left, (int) region.Top), rect,
				CGWindowListOption.OnScreenOnly, CGWindowImageOption.Default))
			{
				using (var bitmapRep = new NSBitmapImageRep(screenshot))
				{
					using (var data = bitmapRep.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png))
					{
						var bytes = new byte[data.Length];
						System.Runtime.InteropServices.Marshal.Copy(data.Bytes, bytes, 0, Convert.ToInt32(data.Length));
						return new RawImage(bytes, "image/png");
					}
				}
			}
		}
	}
}
