// MyWebWindow's platform for WinForms windows with the CEF browser; it lives beside the browser stand-in because it
// makes the browser control. The engine needs no start here; its shutdown (Destroy) ends the page hosts still running.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MyWebWindow.Native;
using MyWebWindow.Winforms;
using Screen = MyWebWindow.Native.Screen;

namespace MyWebWindow.WinformsCef
{
    public class WinformsCefPlatform : IPlatform
    {
        private SizeF? _scaling;

        public virtual IBrowser CreateBrowser()
        {
            return new CefBrowserControl();
        }

        public virtual INativeWebWindow CreateWindow(object state, NativeWindowConfiguration cfg)
        {
            return new WinformsNativeWindow(cfg);
        }

        public Point MouseLocation => Cursor.Position;

        // Display DPI against the 96 DPI that layout sizes are written for.
        public SizeF ScreenScaling
        {
            get
            {
                if (_scaling == null)
                {
                    using (var g = Graphics.FromHwnd(System.IntPtr.Zero))
                    {
                        _scaling = new SizeF(g.DpiX / 96f, g.DpiY / 96f);
                    }
                }
                return _scaling.Value;
            }
        }

        public string RootFolder => Application.StartupPath;

        public bool IsYFlipped => false;

        public IEnumerable<Screen> Screens => System.Windows.Forms.Screen.AllScreens.Select(s => new Screen(s.DeviceName, s.WorkingArea, s.Primary));

        public void DoEvents()
        {
            Application.DoEvents();
        }

        public void Destroy()
        {
            CefBrowserControl.EndHosts();
        }
    }
}
