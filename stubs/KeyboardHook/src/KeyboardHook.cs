// Stand-in for IXRIRIX.Common.Windows.Native.Hooks.KeyboardHook, the system-wide low-level keyboard hook (user32
// SetWindowsHookEx WH_KEYBOARD_LL): no OS hook; Press(key) is a key going down anywhere on the desktop. As with the
// real hook, KeyDown is raised on the thread that installed the hook, and a handled key goes to no other application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Native.Hooks
{
    public class KeyboardHook : IDisposable
    {
        private static readonly List<KeyboardHook> Installed = new List<KeyboardHook>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public KeyboardHook()
        {
            lock (Installed)
                Installed.Add(this);
        }

        public event EventHandler<KeyDownEventArgs> KeyDown;

        // Returns whether a hook handled the key (the other applications then don't see it).
        public static bool Press(Keys key)
        {
            KeyboardHook[] hooks;
            lock (Installed)
                hooks = Installed.ToArray();
            var e = new KeyDownEventArgs(key);
            foreach (var hook in hooks.TakeWhile(h => !e.Handled))
            {
                if (hook._context == null)
                    hook.KeyDown?.Invoke(hook, e);
                else
                    hook._context.Send(_ => hook.KeyDown?.Invoke(hook, e), null);
            }
            return e.Handled;
        }

        public void Dispose()
        {
            lock (Installed)
                Installed.Remove(this);
        }

        public class KeyDownEventArgs : EventArgs
        {
            public KeyDownEventArgs(Keys key)
            {
                Key = key;
            }

            public Keys Key { get; }

            public bool Handled { get; set; }
        }
    }
}
