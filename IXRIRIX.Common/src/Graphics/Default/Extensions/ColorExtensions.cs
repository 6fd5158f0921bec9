/*
 * Converts between System.Drawing Color and UcColor by copying the A, R, G and B channels.
 */
using System.Drawing;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class ColorExtensions
    {
        public static UcColor ToUcColor(this Color color)
            => UcColor.FromArgb(color.A, color.R, color.G, color.B);

        public static Color ToColor(this UcColor color)
            => Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
