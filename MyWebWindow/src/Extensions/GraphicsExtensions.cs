/*
 * Converts sizes and points from logical to screen units using the scaling factors of
 * Platform.Current, flips Y on platforms that need it, and fits a size to a fraction of the
 * primary screen's working area. Every member reads Platform.Current, so Platform.Initialize must
 * run first.
 */
using System;
using System.Drawing;
using System.Linq;
using MyWebWindow.Native;

namespace MyWebWindow.Extensions
{
    public static class GraphicsExtensions
    {
        public static Size AdjustToWorkingArea(this Size sz, float k = 0.8f)
        {
            var targetScreen = Platform.Current.Screens.FirstOrDefault(f => f.IsPrimary)
                               ?? Platform.Current.Screens.FirstOrDefault();

            var ret = sz.ScalingAware();
            if (targetScreen == null)
                return ret;

            var workingArea = targetScreen.WorkingArea;
            var limitWidth = workingArea.Width * k;
            var limitHeight = workingArea.Height * k;

            // A size already inside both limits is returned unchanged; otherwise the smaller ratio
            // keeps the aspect ratio. Example: 2000x1000 against limits 1536x832 gives min(0.832,
            // 0.768) = 0.768, so 1536x768.
            if (ret.Height < limitHeight && ret.Width < limitWidth)
                return ret;

            var itemRatio = Math.Min(limitHeight / ret.Height, limitWidth / ret.Width);
            return new Size((int) (itemRatio * ret.Width), (int) (itemRatio * ret.Height));
        }

        public static int FlipYIfNeeded(this int s)
        {
            return Platform.Current.IsYFlipped ? -s : s;
        }

        public static int ScalingAwareHeight(this int s)
        {
            return (int) (s * Platform.Current.ScreenScaling.Height);
        }

        public static int ScalingAwareWidth(this int s)
        {
            return (int) (s * Platform.Current.ScreenScaling.Width);
        }

        public static Point ScalingAware(this Point s)
        {
            return new Point((int) (s.X * Platform.Current.ScreenScaling.Width),
                (int) (s.Y * Platform.Current.ScreenScaling.Height));
        }

        public static Size ScalingAware(this Size s)
        {
            // Width truncates but height rounds: at scaling 1.25, a size of 150 by 150 becomes 187
            // wide and 188 high.
            return new Size((int) (s.Width * Platform.Current.ScreenScaling.Width),
                (int) Math.Round(s.Height * Platform.Current.ScreenScaling.Height));
        }
    }
}
