using System.Runtime.InteropServices;

namespace IXRIRIX.Common.Windows.Native
{
    // The Win32 RECT structure (edges in screen pixels).
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width
        {
            get => Right - Left;
            set => Right = Left + value;
        }

        public int Height
        {
            get => Bottom - Top;
            set => Bottom = Top + value;
        }
    }
}
