// Stand-in for the user32 calls of IXRIRIX.Common.Windows.Native.User32 that the dialing add-in makes: the clipboard's
// change counter, a window's screen rectangle, showing/placing the program's own floating bar and screen-read window, and
// the thread's DPI awareness (X has none per thread: setting it changes nothing).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Native
{
    public static class User32
    {
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static string _clipboardText;
        private static uint _clipboardSequence;

        [Flags]
        public enum SetWindowPosFlags : uint
        {
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010
        }

        // Counts the changes of the clipboard text seen so far.
        public static uint GetClipboardSequenceNumber()
        {
            var text = Utils.GetTextViaClipboard();
            lock (typeof(User32))
            {
                if (text != _clipboardText)
                {
                    _clipboardText = text;
                    _clipboardSequence++;
                }
                return _clipboardSequence;
            }
        }

        public static bool GetWindowRect(IntPtr hWnd, out RECT rect)
        {
            var bounds = Window.FromHandle(hWnd)?.Bounds ?? Control.FromHandle(hWnd)?.Bounds;
            rect = bounds == null ? default : new RECT { Left = bounds.Value.Left, Top = bounds.Value.Top, Right = bounds.Value.Right, Bottom = bounds.Value.Bottom };
            return bounds != null;
        }

        public static nint GetThreadDpiAwarenessContext() => IntPtr.Zero;

        public static nint SetThreadDpiAwarenessContext(nint dpiContext) => IntPtr.Zero;

        public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            var control = Control.FromHandle(hWnd);
            if (control == null) return false;
            control.Visible = nCmdShow != 0;
            return true;
        }

        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags)
        {
            var control = Control.FromHandle(hWnd);
            if (control == null) return false;
            if ((uFlags & SetWindowPosFlags.SWP_NOMOVE) == 0) control.Location = new Point(x, y);
            if ((uFlags & SetWindowPosFlags.SWP_NOSIZE) == 0) control.Size = new Size(cx, cy);
            return true;
        }
    }
}
