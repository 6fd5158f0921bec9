/*
 * Gives the presence view a titled, closable, miniaturizable and resizable macOS window that
 * closes on Escape. Its content is drawn under a hidden, transparent title bar.
 */
using AppKit;
using Foundation;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Mac;
using MyWebWindow.Mac.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.Resources;
using IXRIRIX.Common.TestNet;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Mac.Views {
    [ViewBehaviour(creationMethod: ViewCreationMethod.OnlyOnce, Restorable = true)]
    public class MacPresenceView : PresenceView {

        public MacPresenceView(IViewPresenter presenter) : base(presenter, new PresenceWindow()) {
        }

        class PresenceWindow : XMacWindow {
            /// <summary>
            /// Only the Size of the configuration is used; the window's look comes entirely from
            /// the explicit style flags.
            /// </summary>
            public PresenceWindow() : base(CreateConfiguration().Size, NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable | NSWindowStyle.FullSizeContentView) {
                TitleVisibility = NSWindowTitleVisibility.Hidden;
                TitlebarAppearsTransparent = true;
                CloseOnEscape = true;
            }
        }
    }
}
