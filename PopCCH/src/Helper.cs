using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PopCCH
{
    static class Helper
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        // Brings the window to the front: a window of this process directly, any other through the window manager.
        internal static void BringToFront(IntPtr handle)
        {
            if (Control.FromHandle(handle) is Form form)
            {
                form.Show();
                form.Activate();
                return;
            }
            SetForegroundWindow(handle);
        }
    }
}
