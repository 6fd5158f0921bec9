/*
 * Carries a platform key code for a key-down event; Handled is settable so a handler can mark the
 * event as dealt with.
 */
using System;

namespace MyWebWindow.Native
{
    public enum KeyEventType
    {
        Down
    }

    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(int nativeKeyCode, KeyEventType eventType)
        {
            NativeKeyCode = nativeKeyCode;
            EventType = eventType;
        }

        public int NativeKeyCode { get; }
        public KeyEventType EventType { get; }
        public bool Handled { get; set; }
    }
}
