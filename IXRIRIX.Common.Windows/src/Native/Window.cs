using System;
using System.Runtime.InteropServices;

namespace IXRIRIX.Common.Windows.Native
{
    // A top-level window of any process, by its Win32 handle.
    public class Window
    {
        public Window(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public void BringToFront()
        {
            if (IsIconic(Handle))
                ShowWindow(Handle, SW_RESTORE);
            SetForegroundWindow(Handle);
        }

        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);
    }
}
