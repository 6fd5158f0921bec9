/*
 * Per-platform services read through Platform.Current: browser and window creation, mouse
 * position, screens, the scaling factor and Y orientation that GraphicsExtensions applies, an
 * event pump and teardown.
 */
using System.Collections.Generic;
using System.Drawing;
using MyWebWindow.Extensions;
using MyWebWindow.Misc;
using Newtonsoft.Json;

namespace MyWebWindow.Native
{
    public interface IPlatform
    {
        IBrowser CreateBrowser();

        INativeWebWindow CreateWindow(object sender, NativeWindowConfiguration cfg);

        Point MouseLocation { get; }

        SizeF ScreenScaling { get; }

        string RootFolder { get; }

        // On Windows -Y, on Mac +Y
        bool IsYFlipped { get; }

        IEnumerable<Screen> Screens { get; }

        void DoEvents();
        void Destroy();
    }
}
