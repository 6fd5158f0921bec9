/*
 * Positions native web windows relative to screens. GetCenter adds half the content size to the
 * window location: for Location (100, 50) and width 800, X is 500, while the height first passes
 * through FlipYIfNeeded. ApplyQuadrantLocation gets the screens from GetScreens, picks a screen
 * and a quadrant from a point, then places the window in that quadrant's corner, inset by indent.
 */
using System;
using System.Drawing;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common.Graphics.Default.Extensions;

namespace IXRIRIX.Common.X.Extensions
{
	public static class NativeWindowExtensions
	{
		public static Point GetCenter(this INativeWebWindow window)
		{
			return new Point(
				window.Location.X + window.ContentSize.Width / 2,
				window.Location.Y + window.ContentSize.Height.FlipYIfNeeded() / 2);
		}

		private static Screen[] GetScreens(out Screen primaryScreen)
		{
			Screen ps = null;
			// The Select lambda records the primary screen as a side effect. ToArray forces it to
			// run before ps is read, and if several screens are primary the last one wins.
			var res = MyWebWindow.Native.Platform.Current.Screens.Select(s =>
			{
				if (s.IsPrimary)
				{
					ps = s;
				}

				return s;
			}).ToArray();
			primaryScreen = ps;
			return res;
		}

		public static void ApplyQuadrantLocation(this INativeWebWindow window, Point point, Point indent, int defaultQuadrant = 2)
		{
			var screens = GetScreens(out var primaryScreen);
			var screen = primaryScreen ?? screens.First();
			var quadrant = defaultQuadrant;
			var flip = MyWebWindow.Native.Platform.Current.IsYFlipped;
			// Point.Empty means there is no anchor, so the primary (or first) screen and
			// defaultQuadrant are kept. First throws when no screens exist.
			if (point != Point.Empty)
			{
				screen = screens.FirstOrDefault(f => f.WorkingArea.Contains(point));
				if (screen != null)
				{
					quadrant = screen.WorkingArea.GetQuadrant(point, flip);
					if (quadrant <= 0)
					{
						quadrant = defaultQuadrant;
					}
				}
				else
				{
					// A point outside every screen falls back to the primary screen, or the first
					// screen when none is marked primary.
					screen = primaryScreen ?? screens.First();
				}
			}

			var quadRect = screen.WorkingArea.GetQuadrantBounds(quadrant, flip);
			var quadPoint = PointF.Empty;
			// Quadrant 1 uses the Right and Top edges, 2 Left and Top, 3 Left and Bottom, 4 Right
			// and Bottom, with the window size subtracted on the Right or Bottom side. Any other
			// value leaves quadPoint empty, which moves the window to the origin.
			switch (quadrant)
			{
				case 1:
					quadPoint = new PointF(quadRect.Right - window.ContentSize.Width - indent.X, quadRect.Top + indent.Y.FlipYIfNeeded());
					break;
				case 2:
					quadPoint = new PointF(quadRect.Left + indent.X, quadRect.Top + indent.Y.FlipYIfNeeded());
					break;
				case 3:
					quadPoint = new PointF(quadRect.Left + indent.X, quadRect.Bottom - window.ContentSize.Height.FlipYIfNeeded() - indent.Y.FlipYIfNeeded());
					break;
				case 4:
					quadPoint = new PointF(quadRect.Right - window.ContentSize.Width - indent.X, quadRect.Bottom - window.ContentSize.Height.FlipYIfNeeded() - indent.Y.FlipYIfNeeded());
					break;
			}

			window.Location = Point.Round(quadPoint);
		}
	}
}
