/*
 * Gives the peer info view a macOS window with a title bar and close, minimize and resize
 * controls, and lets the content extend under a hidden, transparent title bar. The configuration
 * comes from CreateConfiguration, and the style flags are passed alongside it.
 */
using AppKit;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Mac;
using MyWebWindow.Native;
using IXRIRIX.Common.Conference;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.Resources;
using IXRIRIX.Common.TestNet;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Mac.Views
{
    [ViewBehaviour(Restorable = true)]
    public class MacPeerInfoView : PeerInfoView {

        public MacPeerInfoView(IViewPresenter presenter) : base(presenter, new PeerInfoWindow()) {
        }

        class PeerInfoWindow : XMacWindow {
            public PeerInfoWindow() : base(CreateConfiguration(),
                NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable | NSWindowStyle.FullSizeContentView) {
                TitleVisibility = NSWindowTitleVisibility.Hidden;
                TitlebarAppearsTransparent = true;
            }
        }
    }
}
