using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Graphics.Default.Extensions;

namespace IXRIRIX.Common.Windows.Extensions
{
    public static class ScreenExtensions
    {
        // Quadrant (1 top right, 2 top left, 3 bottom left, 4 bottom right) of the working area holding the point; 0 if none.
        public static int GetQuadrant(this Screen screen, Point point)
        {
            return screen.WorkingArea.GetQuadrant(point, false);
        }
    }
}
