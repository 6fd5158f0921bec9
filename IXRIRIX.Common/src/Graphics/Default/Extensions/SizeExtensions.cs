/*
 * Converts between System.Drawing sizes and UcSizeF. ToSize and the SizeF overload of ToUcSize
 * both truncate, so 2.9×1.5 becomes 2×1.
 */
using System.Drawing;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class SizeExtensions
    {
        public static UcSizeF ToUcSize(this Size size)
            => new UcSizeF(size.Width, size.Height);

        public static Size ToSize(this UcSizeF size)
            => new Size((int)size.Width, (int)size.Height);

        public static SizeF ToSizeF(this UcSizeF size)
            => new SizeF(size.Width, size.Height);

        public static UcSizeF ToUcSize(this SizeF size)
            => new UcSizeF((int)size.Width, (int)size.Height);
    }
}
