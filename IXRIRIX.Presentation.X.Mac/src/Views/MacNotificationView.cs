/*
 * Hosts a frameless notification window with rounded corners on macOS and holds back its first
 * appearance until the page has reported a size. OnFormResize turns the page's width and height
 * into the content size and stores the height, so NotificationWindow keeps that height when the
 * user resizes. DidResize calls TryShow, which waits 200 ms, places the window in its quadrant and
 * shows it unless the state's Activate flag is set. Activation requests are ignored until that
 * placement has run. The border color follows whether the window is key.
 */
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Mac;
using MyWebWindow.Mac.Extensions;
using MyWebWindow.Native;
using System;
using System.Drawing;
using System.Linq;
using IXRIRIX.Common.Mac.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Mac.Views {
    [ViewBehaviour(creationMethod: ViewCreationMethod.OnlyOnce, ShowOnNavigate = false)]
    public class MacNotificationView : BaseNotificationView {
        /// <summary>
        /// Used only for the delayed placement in TryShow, and disposed together with the view.
        /// </summary>
        private readonly Scheduler _scheduler = Scheduler.FromCurrentContext();
        /// <summary>
        /// Set when the delayed placement has run. Until then ActivateNotifications returns early;
        /// after it, TryShow does nothing.
        /// </summary>
        private bool _quadrantApplied;


        public MacNotificationView(IViewPresenter presenter) : base(presenter, new NotificationWindow()) {

        }

        private NotificationWindow Window => (NotificationWindow)NativeWebWindow;

        /// <summary>
        /// Skipped before the first placement, so the window is never brought forward at an
        /// unplaced location.
        /// </summary>
        protected override void ActivateNotifications() {
            if (!_quadrantApplied) {
                return;
            }
            base.ActivateNotifications();
            Window.Activate();
        }

        /// <summary>
        /// Lower bound, in unscaled units, for both the page-reported width and the width reached
        /// by user resizing.
        /// </summary>
        private const int MinWidth = 340;

        protected override void OnFormResize(EventData e) {
            var w = e.Payload.Value<int>("width");
            var h = e.Payload.Value<int>("height");
            // A page reporting 200x120 becomes 340x120 before scaling, because only the width is
            // clamped.
            var sz = new Size(Math.Max(MinWidth, w), h).ScalingAware();
            // Stored so that NotificationWindow.OnResize pins the height to the value the page
            // reported last.
            Window.JsHeight = sz.Height;
            NativeWebWindow.ContentSize = sz;
        }

        protected override void OnLoaded(JavaScriptEventEventArgs e) {
            this.ApplyBranding();
            base.OnLoaded(e);
            Window.DidResize += WindowOnDidResize;
            Window.DidResignKey += WindowOnDidResignKey;
            Window.DidBecomeKey += WindowOnDidBecomeKey;
            // Sets the starting border color, because the key handlers attached above fire only on
            // later changes.
            Window.BorderColor = (Window.IsKeyWindow ? PreviewWindowActivatedColor : PreviewWindowDeactivatedColor).ToNsColor().CGColor;
        }

        private void WindowOnDidBecomeKey(object sender, EventArgs e) {
            Window.BorderColor = PreviewWindowActivatedColor.ToNsColor().CGColor;
        }

        private void WindowOnDidResignKey(object sender, EventArgs e) {
            Window.BorderColor = PreviewWindowDeactivatedColor.ToNsColor().CGColor;
        }

        private void WindowOnDidResize(object sender, EventArgs e) {
            TryShow();
        }

        /// <summary>
        /// Returns early while the content size is zero, so placement waits until OnFormResize has
        /// given the window its real size.
        /// </summary>
        private void TryShow() {
            if (_quadrantApplied) return;
            if (NativeWebWindow.ContentSize.Width <= 0) return;
            if (NativeWebWindow.ContentSize.Height <= 0) return;
            _scheduler.ScheduleAction(TimeSpan.FromMilliseconds(200), () => {
                var activate = State.Get<bool>("Activate", false);
                ApplyQuadrantLocation();
                if (!activate) {
                    // When Activate is set, base.Show is skipped; the window can then be brought
                    // forward by ActivateNotifications once the flag below is true.
                    base.Show();
                }
                _quadrantApplied = true;
            });
        }

        /// <summary>
        /// Showing is deferred to TryShow, so a window whose content size is still zero stays
        /// hidden until a resize arrives.
        /// </summary>
        public override void Show() {
            TryShow();
        }

        public override void Dispose() {
            base.Dispose();
            _scheduler?.Dispose();
        }

        class NotificationWindow : XMacWindow {

            public NotificationWindow() : base(new NativeWindowConfiguration {
                Frameless = true,
                Maximizable = false,
                Minimizable = false,
                Resizable = true,
            }) {
                WillResize += OnResize;
            }

            /// <summary>
            /// Each content view gets a layer with 5-point rounded corners, clipping and a 1-point
            /// white border, and BorderColor recolors that border later.
            /// </summary>
            public override NSView ContentView {
                get => base.ContentView;
                set {
                    value.WantsLayer = true;
                    value.Layer.Frame = value.Frame;
                    value.Layer.CornerRadius = 5.0f;
                    value.Layer.MasksToBounds = true;
                    value.Layer.BorderWidth = 1.0f;
                    value.Layer.BorderColor = NSColor.White.CGColor;
                    base.ContentView = value;
                }
            }

            /// <summary>
            /// Reads and writes the content layer's border color; the setter does nothing when
            /// there is no content view or no layer.
            /// </summary>
            public CGColor BorderColor {
                get => ContentView?.Layer?.BorderColor;
                set {
                    var layer = ContentView?.Layer;
                    if (layer != null) {
                        layer.BorderColor = value;
                    }
                }
            }

            public int JsHeight { get; set; }

            /// <summary>
            /// The width can grow but not below the scaled minimum, and the height is always
            /// JsHeight, so only horizontal resizing takes effect.
            /// </summary>
            private CGSize OnResize(NSWindow sender, CGSize toFrameSize) {
                var sz = toFrameSize.ToSize();
                sz.Width = Math.Max(MinWidth.ScalingAwareWidth(), sz.Width);
                sz.Height = JsHeight;
                return sz.ToCGSize();
            }

            public override bool CanBecomeMainWindow => false;
            public override bool CanBecomeKeyWindow => true;

            /// <summary>
            /// OrderFrontRegardless brings the window forward even when the application is not
            /// active.
            /// </summary>
            public void Activate() {
                OrderFront(null);
                OrderFrontRegardless();
            }
        }
    }
}
