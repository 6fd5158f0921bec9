/*
 * Centers a window on the primary screen's working area, or on the first screen when none is
 * marked primary.
 */
using System.Linq;
using MyWebWindow.Native;

namespace MyWebWindow.Extensions
{
    public static class NativeWindowExtensions
    {
        public static void CenterScreen(this INativeWebWindow window)
        {
            Screen primaryScreen = null;
            // ToArray forces the Select to run, so primaryScreen is set before it is read; with no
            // screens at all, First throws.
            var screens = Platform.Current.Screens.Select(s =>
            {
                if (s.IsPrimary) primaryScreen = s;
                return s;
            }).ToArray();
            var screen = (primaryScreen ?? screens.First()).WorkingArea;
            var centerX = (screen.Left + screen.Right - window.Size.Width) / 2;
            var centerY = (screen.Top + screen.Bottom - window.Size.Height.FlipYIfNeeded()) / 2;
            window.Location = new System.Drawing.Point(centerX, centerY);
        }
    }
}
