/*
 * Supplies the Mac side of the platform interface: it creates browsers and windows, lists screens,
 * reads the mouse position, pumps the run loop and shows alerts. CreateBrowser and CreateWindow
 * are virtual, so a subclass can substitute its own types.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Versioning;

using AppKit;

using Foundation;

using MyWebWindow.Mac.Extensions;
using MyWebWindow.Native;

namespace MyWebWindow.Mac;

/// <summary>
/// Mac implementation of Platform interface
/// </summary>
public class MacPlatform : IPlatform
{
    #region Implementations of stubs

    public static Point FixPoint(Point originalPoint)
    {
        // Uses the height of the last screen whose frame contains the point; y 100 on a 900-high
        // screen becomes 799. A point on no screen keeps a shift of 0 and gets a negative y.
        var shift = 0;
        foreach (var screen in NSScreen.Screens)
        {
            if (originalPoint.X >= screen.Frame.Left &&
                originalPoint.X < screen.Frame.Right &&
                originalPoint.Y >= screen.Frame.Top &&
                originalPoint.Y < screen.Frame.Bottom)
            {
                shift = (int)screen.Frame.Size.Height;
            }
        }
        return new Point(originalPoint.X, shift - originalPoint.Y - 1);
    }

    public Point MouseLocation => NSEvent.CurrentMouseLocation.ToPoint();

    public SizeF ScreenScaling => new SizeF(1, 1); // stub
    public string RootFolder => Path.GetFullPath(Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Resources"));
    public IEnumerable<Screen> Screens
    {
        get
        {
            for (var i = 0; i < NSScreen.Screens.Length; i++)
            {
                var screen = NSScreen.Screens[i];
                // The first screen is marked primary, and VisibleFrame leaves out the menu bar and
                // Dock.
                yield return new Screen(screen.LocalizedName, screen.VisibleFrame.ToRect(), i == 0);
            }
        }
    }

    // Mac requires this to be flipped
    public bool IsYFlipped => true;
    public virtual IBrowser CreateBrowser()
    {
        return new MacBrowser();
    }
    public virtual INativeWebWindow CreateWindow(object sender, NativeWindowConfiguration cfg)
    {
        return new MacNativeWindow(cfg);
    }

    public void DoEvents()
    {
        // Returns after the current run loop processes an input source.
        NSRunLoop.Current.RunUntil(NSRunLoopMode.Default, NSDate.DistantFuture);
    }

    public void ShowMessageBox(string msg, string title, MessageBoxType type)
    {
        var alert = new NSAlert();
        alert.MessageText = msg;
        alert.RunModal();
    }

    public void Destroy()
    {
    }
    #endregion Implementations of stubs
}
