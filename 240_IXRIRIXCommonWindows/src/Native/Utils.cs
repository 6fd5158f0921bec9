using System;

namespace IXRIRIX.Common.Windows.Native
{
    public static class Utils
    {
        // Brings another program's window to the front.
        public static void FocusWindow(IntPtr handle) => new Window(handle).BringToFront();
    }
}
