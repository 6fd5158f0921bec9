/*
 * Provides the macOS menu-bar tray: a status item whose button opens a floating, frameless 400x550
 * window placed at the item, with the item's image and tooltip set through TrayIcon and TrayText.
 * A repeating half-second timer in TrayWindow raises ActivateNotifications while the mouse is over
 * the item, and the view forwards that to its own ActivateNotifications. When the window loses key
 * status it raises Deactivated, which resets the menu, and then hides itself. Closing the window
 * disposes the timer and removes the status item. The view registers itself with the presenter
 * only after the page has loaded.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Mac;
using MyWebWindow.Native;
using System;
using System.Drawing;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Mac.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.Resources;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Mac.Views {
    [ViewBehaviour(creationMethod: ViewCreationMethod.OnlyOnce, ShowOnNavigate = false)]
    public class MacTrayView : BaseTrayView, ITrayIconFragment {
        /// <summary>
        /// Kept so that OnLoaded can assign this view to the presenter, since the base constructor
        /// receives only the window.
        /// </summary>
        private IViewPresenter _presenter;
        public MacTrayView(IViewPresenter presenter) : base(new TrayWindow()) {
            _presenter = presenter;
        }

        private TrayWindow Window => (TrayWindow)NativeWebWindow;

        public RawImage TrayIcon {
            // Write-only; the image is converted to an NSImage each time it is set.
            set => Window.Item.Button.Image = value.ToNSImage();
        }

        public string TrayText {
            set => Window.Item.Button.ToolTip = value;
        }

        private TrayIconImageProfile _trayIconImageProfile;

        public ITrayIconImageProfileProvider TrayIconImageProfileProvider => this;

        /// <summary>
        /// Created on first read and then reused; 18x18 is the tray image size it requests.
        /// </summary>
        public TrayIconImageProfile TrayIconImageProfile => 
            _trayIconImageProfile ?? (_trayIconImageProfile = new TrayIconImageProfile {
                Size = new UcSizeF(18, 18)
            });

        /// <summary>
        /// Hides the window without closing it, so the status item and the timer stay alive.
        /// </summary>
        protected override void DeactivateOnEscape() {
            Window.OrderOut(Window);
        }

        protected override void OnLoaded(JavaScriptEventEventArgs e) {
            base.OnLoaded(e);
            Window.ActivateNotifications += OnActivateNotifications;
            Window.Deactivated += OnDeactivated;
            // Runs last, after both window handlers are attached.
            _presenter.View = this;
        }

        private void OnDeactivated(object sender, EventArgs e) {
            ResetMenu();
        }

        private void OnActivateNotifications(object sender, EventArgs e) {
            ActivateNotifications();
        }

        class TrayWindow : XMacWindow {
            /// <summary>
            /// Fires every 0.5 seconds; the constructor calls Fire once so the first check runs
            /// straight away.
            /// </summary>
            private readonly NSTimer _timer;

            public NSStatusItem Item {
                get;
                private set;
            }

            public TrayWindow() : base(new NativeWindowConfiguration {
                Size = new Size(400, 550).ScalingAware(),
                Frameless = true,
                Maximizable = false,
                Minimizable = false,
                ShowInTaskbar = false,
                Resizable = false,
            }) {
                CreateStatusBarMenu();
                Level = NSWindowLevel.Floating;
                // Hiding on deactivation is handled by the DidResignKey handler instead.
                HidesOnDeactivate = false;
                DidResignKey += TrayWindow_DidResignKey;
                WillClose += TrayWindow_WillClose;
                _timer = NSTimer.CreateScheduledTimer(0.5, true, OnTimer);
                _timer.Fire();
            }

            private void OnTimer(NSTimer obj) {
                // Any error during the check is swallowed, so the repeating timer keeps running.
                try {
                    if (Item != null) {
                        // Takes the frame of the window that hosts the status button, in screen
                        // coordinates, so it can be compared directly with the mouse location.
                        var bnds = ExtractBounds(Item.Button);
                        var pnt = NSEvent.CurrentMouseLocation;
                        if (bnds.Contains(pnt)) {
                            ActivateNotifications?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
                catch {
                }
            }

            public override bool CanBecomeMainWindow => true;
            public override bool CanBecomeKeyWindow => true;

            private void TrayWindow_WillClose(object sender, EventArgs e) {
                _timer.Dispose();
                DestroyStatusBarMenu();
            }

            public event EventHandler ActivateNotifications;
            public event EventHandler Deactivated;

            private void TrayWindow_DidResignKey(object sender, EventArgs e) {
                Deactivated.Raise(this);
                // Hides the tray window whenever focus moves elsewhere, after listeners have reset
                // their state.
                OrderOut(this);
            }

            private static CGRect ExtractBounds(NSStatusBarButton b) {
                // Reads the button's hosting window through key-value coding and returns that
                // window's frame.
                return ((NSWindow)b.ValueForKey(new NSString("window"))).Frame;
            }

            [Action("StatusItemButtonAction:")]
            public void StatusItemButtonAction(NSStatusBarButton sender) {
                var bnds = ExtractBounds(sender);
                var pos_x = bnds.Left;
                var pos_y = bnds.Top;
                // Picks the screen that contains the item's left and top corner; if no screen
                // matches, no clamping is done.
                var scr = NSScreen.Screens.FirstOrDefault(f => f.Frame.Contains(pos_x, pos_y));
                if (scr != null) {
                    // Example: an item at x=1800 on a screen ending at 1920 with a 400-wide window
                    // gives x=1520, so the window stays on that screen.
                    if (pos_x + Frame.Width > scr.Frame.Right) {
                        pos_x = (scr.Frame.Right - Frame.Width);
                    }
                }
                var loc = new Point((int)pos_x, (int)pos_y);
                Location = loc;
                Show();
                // Brings the application forward so the tray window is frontmost and can take key
                // status.
                NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
            }



            /// <summary>
            /// Removes the item from the menu bar, disposes it and clears Item, so the timer check
            /// skips it afterwards.
            /// </summary>
            void DestroyStatusBarMenu() {
                NSStatusBar.SystemStatusBar.RemoveStatusItem(Item);
                ((NSObject)Item)?.Dispose();
                Item = null;
            }

            void CreateStatusBarMenu() {
                var mb = NSStatusBar.SystemStatusBar;
                Item = mb.CreateStatusItem(NSStatusItemLength.Variable);

                // In partner mode the button gets no action, so clicking it does not open the
                // window; Target is still set.
                if (!Common.UcEnvironment.IsPartnerMode) {
                    Item.Button.Action = new ObjCRuntime.Selector("StatusItemButtonAction:");
                }
                Item.Button.Target = this;
            }
        }
    }
}
