/*
 * Provides the AppKit window that hosts a browser view created by Platform.Current and exposes it
 * through INativeWebWindow. AppKit notifications are forwarded as Gone, LocationChanged and
 * SizeChanged. Key presses are offered to KeyEvent subscribers before Escape handling and default
 * processing. Location reports and accepts the top edge of the frame instead of AppKit's
 * bottom-left origin. Show and ShowModal place the window at StartupPosition when it is set, and
 * closing a modal window stops the modal session.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Versioning;

using AppKit;

using CoreGraphics;

using Foundation;
using MyWebWindow.Extensions;
using MyWebWindow.Mac.Extensions;
using MyWebWindow.Native;

namespace MyWebWindow.Mac;

/// <summary>
/// Mac native window.
/// </summary>
public class MacNativeWindow : NSWindow, INativeWebWindow
{
    /// <summary>
    /// Top-most windows sit at the modal panel level above normal windows, and TopMost compares
    /// against this exact level.
    /// </summary>
    public const NSWindowLevel TopMostLevel = NSWindowLevel.ModalPanel;
    public const NSWindowLevel NonTopMostLevel = NSWindowLevel.Normal;

    #region Private storage properties
    protected Point? StartupPosition { get; set; }
    protected bool CloseOnEscape { get; set; }
    protected bool IsModal { get; set; }
    #endregion

    #region Member events

    public event EventHandler Gone;
    public event EventHandler Appeared;
    public event EventHandler LocationChanged;
    public event EventHandler SizeChanged;
    public event EventHandler<KeyEventArgs> KeyEvent;

    #endregion

    #region constructors
    public MacNativeWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, style, bufferingType, deferCreation)
    {
        #region own handler binding
        AnimationBehavior = NSWindowAnimationBehavior.None;
        WillClose += MacNativeWindow_WillClose;
        DidMove += MacNativeWindow_DidMove;
        DidResize += MacNativeWindow_DidResize;
        #endregion own handler binding
        // web browser host creation
        Browser = Platform.Current.CreateBrowser();
        // The cast requires the platform's browser to be an NSView. The view fills the content
        // area, resizes with the window and takes keyboard focus.
        var view = (AppKit.NSView)Browser;
        view.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;
        MakeFirstResponder(view);
        ContentView = view;
        // end web browser host creation
    }
    #region overridden properties

    /// <summary>
    /// Always claiming key status and allowing key and main status lets the window take keyboard
    /// input even without a title bar.
    /// </summary>
    public override bool IsKeyWindow => true;
    public override bool CanBecomeKeyWindow => true;
    public override bool CanBecomeMainWindow => true;
    #endregion overridden properties

    #region Handlers binding
    private void MacNativeWindow_DidResize(object sender, EventArgs e)
    {
        SizeChanged?.Invoke(this, EventArgs.Empty);
    }
    private void MacNativeWindow_DidMove(object sender, EventArgs e)
    {
        LocationChanged?.Invoke(this, EventArgs.Empty);
    }
    public override void KeyDown(NSEvent theEvent)
    {
        // Subscribers see the hardware key code first, and setting Handled ends processing.
        // Otherwise key code 53, Escape, closes the window when CloseOnEscape is set, and other
        // keys go to AppKit.
        if (KeyEvent != null)
        {
            var kea = new KeyEventArgs((int)theEvent.KeyCode, KeyEventType.KeyDown);
            KeyEvent(this, kea);
            if (kea.Handled)
            {
                return; // skip default handling
            }
        }
        if (CloseOnEscape && theEvent.KeyCode == 0x35)//53
        {
            Close();
        }
        else
        {
            base.KeyDown(theEvent);
        }
    }
    private void MacNativeWindow_WillClose(object sender, EventArgs e)
    {
        // Ending the modal session here is what lets RunModalForWindow in ShowModal return after
        // the window closes.
        if (IsModal)
        {
            NSApplication.SharedApplication.StopModal();
        }
        Gone?.Invoke(this, e);
    }

    public override CGRect ConstrainFrameRect(CGRect frameRect, NSScreen screen)
    {
        // Only the position from AppKit's constraint is kept and the requested size is restored,
        // so a window taller than the screen is not shrunk.
        return new CGRect(base.ConstrainFrameRect(frameRect, screen).Location, frameRect.Size);
    }

    #endregion Handlers binding
    #endregion constructors

    #region IWinNativeWindow members

    #region properties
    public Size Size => Frame.Size.ToSize();

    public Size ContentSize
    {
        get => ContentView.Frame.Size.ToSize();
        set => SetContentSize(value.ToCGSize());
    }
    public Point Location
    {
        get
        {
            var location = Frame.Location;
            // Frame.Location is the bottom-left corner, so adding the height gives the top edge: a
            // frame at y 100 with height 300 reports y 400.
            return new Point((int)location.X, (int)(location.Y + Frame.Height));
        }
        // Reverses the getter, so y 400 for a 300-high window puts the origin at y 100. The y axis
        // still points up as in AppKit.
        set => SetFrame(new CGRect(new Point(value.X, value.Y - (int)Frame.Height).ToCGPoint(), Frame.Size), true);
    }
    public IBrowser Browser
    {
        get;
    }
    Size INativeWebWindow.ContentMinSize { get => ContentMinSize.ToSize(); set => ContentMinSize = value.ToCGSize(); }
    Size INativeWebWindow.ContentMaxSize { get => ContentMaxSize.ToSize(); set => ContentMaxSize = value.ToCGSize(); }

    #endregion properties
    public void ShowModal()
    {
        // RunModalForWindow blocks until the close handler stops the modal session.
        if (StartupPosition.HasValue)
        {
            SetFrameTopLeftPoint(StartupPosition.Value.ToCGPoint());
        }
        IsModal = true;
        NSApplication.SharedApplication.RunModalForWindow(this);
    }

    public virtual void Show()
    {
        // StartupPosition and Appeared apply only when the window was not yet visible; a visible
        // window is just brought to the front.
        var first = !IsVisible;
        if (first)
        {
            if (StartupPosition.HasValue)
            {
                SetFrameTopLeftPoint(StartupPosition.Value.ToCGPoint());
            }
        }
        MakeKeyAndOrderFront(this);
        // Brings the window forward even when the application is not active.
        OrderFrontRegardless();
        if (first)
        {
            Appeared?.Invoke(this, EventArgs.Empty);
        }
    }

    private static NSWindowStyle GetStyle(NativeWindowConfiguration cfg)

    {
        // For example, ControlBox true, Minimizable false, Resizable true and Frameless false give
        // Closable, Resizable and Titled. Frameless instead drops Titled and adds a full-size
        // content view.
        NSWindowStyle style = cfg.ControlBox ? NSWindowStyle.Closable | NSWindowStyle.Miniaturizable : NSWindowStyle.Titled;
        if (!cfg.Minimizable)
        {
            style &= ~NSWindowStyle.Miniaturizable;
        }
        if (cfg.Resizable)
        {
            style |= NSWindowStyle.Resizable;
        }
        if (cfg.Frameless)
        {
            style |= NSWindowStyle.TexturedBackground | NSWindowStyle.FullSizeContentView;
            style &= ~NSWindowStyle.Titled;
        }
        else
        {
            style |= NSWindowStyle.Titled;
        }
        return style;
    }
    public void ExecuteOnUiThread(Action a)
    {
        // Queues the action on the main thread and returns without waiting.
        BeginInvokeOnMainThread(a);
    }
    public bool IsMaximized => IsZoomed;
    public bool TopMost
    {
        get => Level == TopMostLevel;
        // Setting false moves the window to the normal level, whatever level it had before.
        set => Level = value ? TopMostLevel : NonTopMostLevel;
    }
    public bool IsMinimized => IsMiniaturized;
    public void Minimize()
    {
        Miniaturize(this);
    }
    public void Maximize()
    {
        Zoom(this);
    }

    private static NSMenuItem CreateMenuItem(MenuItem m, Action<MenuItem> onClicked)
    {
        // Each item reports its own MenuItem to onClicked, and sub-items are built recursively
        // with the same callback, so clicks at any depth reach it.
        var menu = new NSMenuItem(m.Text, (sender, e) => { onClicked(m); })
        {
            State = m.Checked ? NSCellStateValue.On : NSCellStateValue.Off
        };
        if (m.SubItems.Any())
        {
            var sub = new NSMenu();
            foreach (var item in m.SubItems)
            {
                var subItem = CreateMenuItem(item, onClicked);
                sub.AddItem(subItem);
            }
            menu.Submenu = sub;
        }
        return menu;
    }

    public void ShowContextMenu(Point p, MenuItem[] menuItems, Action<MenuItem> onClicked)
    {
        using (var menu = new NSMenu())
        {
            foreach (var menuItem in menuItems.Select(m => CreateMenuItem(m, onClicked)))
            {
                menu.AddItem(menuItem);
            }
            // With no view, the point is treated as screen coordinates. PopUpMenu returns after
            // the menu is dismissed, and the menu is then disposed.
            menu.PopUpMenu(null, p.ToCGPoint(), null);
        }
    }

    public void HideContextMenu()
    {
    }
    void INativeWebWindow.Close()
    {
        Close();
    }
    #endregion IWinNativeWindow members
}
