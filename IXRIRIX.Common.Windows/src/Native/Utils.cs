using System;

namespace IXRIRIX.Common.Windows.Native
{
    public static class Utils
    {
        // Brings another program's window to the front.
        public static void FocusWindow(IntPtr handle) => new Window(handle).BringToFront();

        // The clipboard's text; with copySelection the foreground program's selection is first copied to it (Ctrl+C).
        public static string GetTextViaClipboard(bool copySelection = false)
        {
            if (copySelection)
                System.Windows.Forms.SendKeys.SendWait("^c");
            return IXRIRIX.Common.Platform.Platform.Current.GetTextFromClipboard();
        }
    }
}
