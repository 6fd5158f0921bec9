using System.Drawing;

namespace IXRIRIX.Common.Windows.Utils
{
    public static class ScreenshotUtils
    {
        // What the screen shows inside the bounds (screen pixels).
        public static Bitmap TakeScreenshot(Rectangle bounds)
        {
            var bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            return bitmap;
        }
    }
}
