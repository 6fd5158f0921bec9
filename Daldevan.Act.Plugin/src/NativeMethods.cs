using System;
using System.Runtime.InteropServices;

namespace Daldevan.Act.Plugin
{
    // user32 window placement calls that bring the Act! window to the front.
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public int ptMinX, ptMinY, ptMaxX, ptMaxY;
            public int left, top, right, bottom;
        }

        [DllImport("user32.dll")]
        internal static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
