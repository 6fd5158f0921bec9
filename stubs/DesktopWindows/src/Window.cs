// Stand-in for IXRIRIX.Common.Windows.Native.Window over user32 (EnumWindows, IsWindowVisible, GetClassName,
// GetWindowText, FindWindowEx, GetForegroundWindow/GetFocus, WindowFromPoint): the desktop is the list Desktop, which
// the test fills with the meeting apps' windows; Focused is the field that has the keyboard focus in another program.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

namespace IXRIRIX.Common.Windows.Native
{
    public class Window
    {
        public static readonly List<Window> Desktop = new List<Window>();
        public static Window Focused;
        private static int _lastHandle;

        private readonly string _className;
        private readonly string _text;
        private readonly bool _visible;
        private readonly Window[] _children;

        public Window(string className, string text = "", bool visible = true, params Window[] children)
        {
            _className = className;
            _text = text;
            _visible = visible;
            _children = children;
        }

        public IntPtr Handle { get; } = new IntPtr(Interlocked.Increment(ref _lastHandle));

        public Rectangle Bounds { get; set; } = new Rectangle(100, 100, 300, 20);

        public string ProcessName { get; set; } = "notepad";

        public bool BelongsToTheCurrentProcess => false;

        public static Window GetFocusedWindow() => Focused;

        public static Window FromPoint(Point p) => EnumWindows().LastOrDefault(w => w.Bounds.Contains(p));

        public static Window FromHandle(IntPtr handle) => EnumWindows().Concat(new[] { Focused }).FirstOrDefault(w => w?.Handle == handle);

        public string GetProcessName() => ProcessName;

        public static List<Window> EnumWindows()
        {
            lock (Desktop)
                return Desktop.ToList();
        }

        public bool IsVisible() => _visible;

        public string GetClassName() => _className;

        public string GetText() => _text;

        // The next child with this class after the given one (the first one when after is null).
        public Window FindWindowEx(Window after, string className) =>
            _children.SkipWhile(w => after != null && w != after).Skip(after == null ? 0 : 1).FirstOrDefault(w => w._className == className);
    }
}
