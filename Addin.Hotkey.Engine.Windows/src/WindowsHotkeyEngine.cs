/*
 * Turns a global keyboard hook into hotkey callbacks. Initialize creates the hook through
 * UiContext and subscribes to its key-down event, RegisterHotkey resolves a hotkey name and stores
 * its callback, and each key press is then matched against the stored hotkeys. Uninitiaize
 * unsubscribes and disposes the hook, again through UiContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.Common.Windows.Native.Hooks;


namespace Addin.Hotkey.Engine.Windows
{
    using Hotkey = IXRIRIX.Common.Windows.Misc.Hotkey;

    public class WindowsHotkeyEngine : IHotkeyEngine
    {
        private KeyboardHook                   _keyboardHook;
        private readonly Dictionary<Hotkey, Action>    _callbacks = new Dictionary<Hotkey, Action>();

        public WindowsHotkeyEngine( )
        { }

        private void OnKeyDown(object sender, KeyboardHook.KeyDownEventArgs e)
        {
            // Only Shift and Control are read from the current modifier state, and they are passed
            // to IsPressed together with the key's name.
            var shift   = ( Control.ModifierKeys & Keys.Shift    ) == Keys.Shift;
            var control = ( Control.ModifierKeys & Keys.Control  ) == Keys.Control;

            var key     = e.Key.ToString();

            foreach ( var pair in _callbacks )
            {
                if ( pair.Key.IsPressed( control, shift, key ) )
                {
                    pair.Value( );
                    // Marking the event handled and returning at once means at most one callback
                    // runs for each key press.
                    e.Handled = true;

                    return;
                }
            }
        }

        public void Initialize()
        {
            UiContext.Execute(
                () =>
                {
                    _keyboardHook = new KeyboardHook( );
                    _keyboardHook.KeyDown += OnKeyDown;
                } );
        }

        public void Uninitiaize()
        {
            UiContext.Execute(
                () =>
                {
                    // Skips cleanup when Initialize never created a hook.
                    if ( _keyboardHook != null )
                    {
                        _keyboardHook.KeyDown -= OnKeyDown;
                        _keyboardHook.Dispose( );
                    }
                } );
        }

        public bool RegisterHotkey( string hotkey, Action callback )
        {
            // An unknown name yields null, so registration reports false without storing anything.
            var shortcut = Hotkey.Find( hotkey );

            if ( shortcut == null )
                return false;

            // Indexer assignment replaces any callback already stored for the same hotkey instead
            // of throwing.
            _callbacks[ shortcut ] = callback;

            return true;
        }

        public IEnumerable<KeyValuePair<string, string>> GetAvailableHotkeys( )
        {
            return Hotkey.AvailableShortcuts.Select( s => new KeyValuePair<string, string>( s.Id, s.ToString( ) ) );
        }
    }
}
