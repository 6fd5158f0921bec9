/*
 * Builds a GDI+ Font from an IFont's family and size, measured in points.
 */
using System.Drawing;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class FontExtensions
    {
        public static Font ToFont(this IFont font)
        {
            return new Font(font.Family, font.Size, GraphicsUnit.Point);
        }
    }
}
