// Stand-in for IXRIRIX.Common.Windows.Native.RECT, the Win32 rectangle (edges in screen pixels).
using System.Drawing;

namespace IXRIRIX.Common.Windows.Native
{
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Height => Bottom - Top;

        public static explicit operator Rectangle(RECT r) => Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
    }
}
