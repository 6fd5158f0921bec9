using System.Drawing;

namespace IXRIRIX.Presentation.Windows.Properties
{
    // Stands in for the resx-generated class: the designer's placeholder images, drawn at run time.
    internal static class Resources
    {
        internal static Bitmap placeholder16 => Circle(16, Color.LightGray);

        internal static Bitmap placeholder24 => Circle(24, Color.LightGray);

        internal static Bitmap placeholder32 => Circle(32, Color.LightGray);

        internal static Bitmap throbber => Circle(24, Color.SteelBlue);

        private static Bitmap Circle(int size, Color color)
        {
            var bitmap = new Bitmap(size, size);
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            using (var pen = new Pen(color, 2))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.DrawEllipse(pen, 1, 1, size - 3, size - 3);
            }

            return bitmap;
        }
    }
}
