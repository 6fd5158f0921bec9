/*
 * Creates an XMacWindow tied to the view when the requester is an IView; any other requester gets
 * the base platform's window.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.X.Mac {
    public class XMacPlatform : MyWebWindow.Mac.MacPlatform {
        public override MyWebWindow.Native.INativeWebWindow CreateWindow(object sender, MyWebWindow.Native.NativeWindowConfiguration cfg) {
            if (sender is IView view) {
                return new XMacWindow(view, cfg);
            }
            return base.CreateWindow(sender, cfg);
        }
    }
}
