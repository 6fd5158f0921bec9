/*
 * Serves as the base macOS window for the application's views, and each constructor runs
 * Initialize. Initialize sets up UiContext if it is not yet initialized and subscribes to
 * Appeared. Whenever a window appears, it checks microphone authorization and, if access is not
 * authorized, requests it and logs the result. IsMainWindow is always reported as true.
 */
using AppKit;
using AVFoundation;
using IXRIRIX.Common.Logging;
using CoreGraphics;
using Foundation;
using MyWebWindow.Extensions;
using MyWebWindow.Mac;
using MyWebWindow.Native;
using System;
using System.Drawing;
using IXRIRIX.Common;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.X.Mac
{
    public class XMacWindow : MacNativeWindow {
        /// <summary>
        /// Set only by the IView constructor; it stays null for the other two constructors.
        /// </summary>
        private readonly IView _parent;

        /// <summary>
        /// The content rect starts at 0,0 with the given size, uses buffered backing, and creation
        /// is not deferred.
        /// </summary>
        public XMacWindow(Size sz, NSWindowStyle style) :
            base(new CGRect(0, 0, sz.Width, sz.Height),
            style,
            NSBackingStore.Buffered, false) {
            Initialize();
        }

        public XMacWindow(NativeWindowConfiguration cfg, NSWindowStyle? style = null): base(cfg, style) {
            Initialize();
        }
        
        public XMacWindow(IView parent, NativeWindowConfiguration cfg) : this(cfg) {
            _parent = parent;
        }

        private void Initialize() {
            // Guarded so that the shared UI context is set up only once, by the first window that
            // finds it uninitialized.
            if (!UiContext.IsInitialized) {
                UiContext.Initialize();
            }
            Appeared += XMacWindow_Appeared;
        }

        private void XMacWindow_Appeared(object sender, EventArgs e) {
            var microPhonePermission = AVCaptureDevice.GetAuthorizationStatus(AVAuthorizationMediaType.Audio);
            // Runs on every appearance for as long as access is not authorized.
            if (microPhonePermission != AVAuthorizationStatus.Authorized) {
                Logger.Debug($"Asking for the microphone permission: {microPhonePermission}");
                AVCaptureDevice.RequestAccessForMediaType(AVAuthorizationMediaType.Audio, new AVRequestAccessStatus(granted => {
                    if (granted) {
                        Logger.Debug("Microphone permissions granted");
                    }
                    else {
                        Logger.Debug("Microphone permissions denied");
                    }
                }));
            }
        }

        /// <summary>
        /// Returns true regardless of the window's actual state.
        /// </summary>
        public override bool IsMainWindow {
            get { return true; }
        }
    }
}
