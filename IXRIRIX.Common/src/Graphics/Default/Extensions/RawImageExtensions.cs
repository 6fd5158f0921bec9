/*
 * Decodes a RawImage's bytes into a GDI+ Image, and converts through that Image into an Icon,
 * disposing the intermediate image.
 */
using System.Drawing;
using System.IO;

namespace IXRIRIX.Common.Graphics.Default.Extensions
{
    public static class RawImageExtensions
    {
        public static Icon ToIcon(this RawImage rawImage)
        {
            using (var image = rawImage.ToImage())
                return image.ToIcon();
        }

        public static Image ToImage(this RawImage image)
        {
            return Image.FromStream(new MemoryStream(image.Buffer));
        }
    }
}
