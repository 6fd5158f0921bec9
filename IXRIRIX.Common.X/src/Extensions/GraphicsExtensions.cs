/*
 * Helpers for sizes, points and colours: scaling-aware sizes, conversion to the graphics size
 * type, CSS colour strings, and fitting a size into the primary screen's working area.
 */
using System.Drawing;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;

namespace IXRIRIX.Common.X.Extensions
{
    public static class GraphicsExtensions
    {
        // Image sizes and offsets follow the screen scaling like the windows that show them.
        public static Size ApplyImageScaling(this Size s) => s.ScalingAware();

        public static Point ApplyImageScaling(this Point p) => p.ScalingAware();

        public static IXRIRIX.Common.Graphics.Primitives.UcSizeF ToUcSizeF(this Size s) => new IXRIRIX.Common.Graphics.Primitives.UcSizeF(s.Width, s.Height);

        // CSS colour: #rrggbb when opaque, rgba(...) otherwise.
        public static string ToHex(this IXRIRIX.Common.Graphics.Primitives.UcColor c)
        {
            // E.g. R=255, G=0, B=16 gives "#ff0010" at A=255 and "rgba(255,0,16,0.50196...)" at
            // A=128; the invariant culture keeps the decimal point.
            return c.A == 255 ? $"#{c.R:x2}{c.G:x2}{c.B:x2}" : $"rgba({c.R},{c.G},{c.B},{(c.A / 255.0).ToString(System.Globalization.CultureInfo.InvariantCulture)})";
        }

        public static Size AdjustToWorkingArea(this Size sz, float k = 0.8f)
        {
            // Falls back to the first screen; with no screen at all, the scaled size is returned
            // as it is.
            var platform = MyWebWindow.Native.Platform.Current.Screens.FirstOrDefault(f => f.IsPrimary) ??
                           MyWebWindow.Native.Platform.Current.Screens.FirstOrDefault();

            var sizeF = sz.ScalingAware();
            
            if (platform == null)
                return sizeF;

            var workingArea = platform.WorkingArea;

            var maxWidth = workingArea.Width * k;
            var maxHeight = workingArea.Height * k;

            if (sizeF.Height < maxHeight && sizeF.Width < maxWidth)
                return sizeF;

            // Only reached when a side meets or exceeds its limit, so the size only shrinks. For
            // example, a 2000x1000 working area with k=0.8 gives limits of 1600x800, and a
            // 3200x1000 size scales by min(0.8, 0.5)=0.5 to 1600x500.
            var scale = System.Math.Min(maxHeight / sizeF.Height, maxWidth / sizeF.Width);

            return new Size(
                (int)(scale * sizeF.Width),
                (int)(scale * sizeF.Height)
            );
        }
    }
}
