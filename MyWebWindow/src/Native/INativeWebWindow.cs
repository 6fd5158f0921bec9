/*
 * Platform window contract that hosts an IBrowser and exposes show, close, minimize and maximize,
 * modal display, context menus, sizing and position, with events for keys, appearance,
 * disappearance, moves and resizes. ExecuteOnUiThread runs work on the window's UI thread.
 */
using System;
using System.Drawing;
using MyWebWindow.Misc;
using Newtonsoft.Json;

namespace MyWebWindow.Native
{
    /// <summary>
    /// Kernel of the WebWindow
    /// </summary>
    public interface INativeWebWindow
    {
        /// <summary>
        /// UI thread invoker
        /// </summary>
        /// <param name="a"></param>
        void ExecuteOnUiThread(Action a);

        void Show();

        IBrowser Browser { get; }

        event EventHandler<KeyEventArgs> KeyEvent;

        event EventHandler Gone;

        event EventHandler Appeared;
        event EventHandler LocationChanged;
        event EventHandler SizeChanged;
        /// <summary>
        /// Size is read-only; ContentSize and its bounds are the settable sizes.
        /// </summary>
        Size Size { get; }
        Size ContentSize { get; set; }
        Size ContentMinSize { get; set; }
        Size ContentMaxSize { get; set; }
        Point Location { get; set; }
        string Title { get; set; }
        bool IsMaximized { get; }
        bool TopMost { get; set; }
        bool IsMinimized { get; }
        void Close();
        void Minimize();
        void Maximize();

        void ShowContextMenu(Point p, MenuItem[] menuItems, Action<MenuItem> onClicked);
        void HideContextMenu();
        void ShowModal();
    }
}
