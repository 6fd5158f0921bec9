/*
 * Watches the desktop for phone numbers and offers to dial them through the add-in host.
 * RunForever starts a loop that polls every 500 ms. The sources are the focused control, the
 * window under the mouse for configured apps, and the clipboard, with an optional screen-reading
 * form alongside. Detected numbers appear in a small FocusDialingForm next to the source window,
 * or go to a composing view. The form's Dismiss, MakeCall and Hangup events, plus host hook and
 * device events, feed back into shared state, which the polling loop reads on its next tick.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Addin.Dialing.Engine.Windows.Properties;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Windows.Native;
using IXRIRIX.Domain.Models;
using IXRIRIX.Common.Addin.Dialing;
using static IXRIRIX.Common.Addin.Dialing.Configuration;

namespace Addin.Dialing.Engine.Windows
{
    public class WindowsDialingEngine : IDialingAddinEngine, IDisposable
    {
        /// <summary>
        /// Folder next to the executable that holds the screen-reading language data;
        /// ExtractOcrData fills it from an embedded archive only when it is absent.
        /// </summary>
        public static readonly string TessDataFolder =
            Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "tessdata");

        /// <summary>
        /// When true, clipboard numbers go to the host's own composer; when false, this engine
        /// shows its own ComposingForm.
        /// </summary>
        private readonly bool _hostComposing;
        private readonly FocusDialingForm _focusDialingForm;

        private const int BackgroundTimerInterval = 500;
        /// <summary>
        /// Height limit in pixels for a source window, so that a single-line field of about 30 px
        /// qualifies but a 600 px document window does not.
        /// </summary>
        private const int MinWindowHeight = 200;

        /// <summary>
        /// Handle the focus dialing form is currently attached to, or zero when the form is hidden.
        /// </summary>
        private IntPtr _lastFocusWindow;
        /// <summary>
        /// Window whose form the user dismissed; focus dialing skips it until another window is
        /// processed without showing the form.
        /// </summary>
        private IntPtr _lastDismissedWindow;
        /// <summary>
        /// Last clipboard sequence number already handled; only a different value triggers a
        /// clipboard read.
        /// </summary>
        private UInt32 _clipboardNumber;
        /// <summary>
        /// Last text parsed; together with _number it caches the parse so unchanged text is not
        /// parsed again every tick.
        /// </summary>
        private string _lastText;
        private PhoneNumber _number;

        private IAddinHost _addinHost;
        private ComposingForm _composingForm;

        public WindowsDialingEngine(bool hostComposing = true)
        {
            _hostComposing = hostComposing;
            _focusDialingForm = new FocusDialingForm();
            _focusDialingForm.Dismiss += FocusDialingFormOnDismiss;
            _focusDialingForm.MakeCall += FocusDialingFormOnMakeCall;
            _focusDialingForm.Hangup += FocusDialingFormOnHangup;
        }

        public bool SupportsFocusDialing => true;
        public bool SupportsAppDialing => true;
        public bool SupportsScreenReadDialing => true;
        public bool SupportsClipboardDialing => true;


        public async Task RunForever(IAddinHost host, Configuration cfg, CancellationToken token)
        {
            _lastFocusWindow = IntPtr.Zero;
            // Taking the current sequence number at start means whatever was already on the
            // clipboard is not offered for dialing.
            _clipboardNumber = User32.GetClipboardSequenceNumber();

            _addinHost = host;
            _addinHost.Event += AddinHostOnEvent;

            OcrForm ocrForm = null;
            if (cfg.OcrDialing)
                {
                    try
                    {
                        ExtractOcrData();

                        UiContext.Execute(() =>
                        {
                            ocrForm = new OcrForm();
                            ocrForm.MakeCall += (sender, args) =>
                            {
                                var w = (OcrForm)sender;
                                if (w.Number != null)
                                {
                                    Analyst.Current.TrackEvent("Dialing.ScreenRead.Dialed");

                                    try
                                    {
                                        host.MakeCall(w.Number.DialString);
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Exception(e);
                                    }
                                }
                            };
                            // Capture runs until the same token that ends RunForever is cancelled.
                            ocrForm.StartCapture(token);
                        });
                    }
                    catch (Exception e)
                    {
                        // Screen reading that cannot start (no language data, or data the engine cannot load)
                        // is logged, and the other sources still run.
                        Logger.Exception(e);
                    }
                }

            var backgroudTask = RunningTask.Start(async ztoken =>
            {
                while (!ztoken.IsCancellationRequested)
                {
                    try
                    {
                        // With none of the three polled sources enabled, the loop returns and no
                        // polling happens.
                        if (!cfg.ClipboardDialing && !cfg.FocusDialing && !cfg.AppDialing)
                            return;

                        DoDialingOnTimer(host, cfg);
                    }
                    catch (Exception e)
                    {
                        // A failing tick is reported and the loop carries on after the usual
                        // delay.
                        Console.WriteLine(e.Message);
                    }
                    finally

                    {
                        await Task.Delay(BackgroundTimerInterval, token);
                    }
                }
            });

            try
            {
                // RunForever stays here until cancellation, while the polling task and event
                // handlers do the work.
                await token.WhenCanceled();
            }
            catch(Exception e)
            {
                Logger.Exception(e);
            }
            finally
            {
                _addinHost.Event -= AddinHostOnEvent;
                // Unsubscribing first stops host events from touching the forms while the polling
                // task is being stopped.
                await backgroudTask.CancelAndWait();
            }
        }

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            switch (e.Event.EventType)
            {
                case EventType.HookStateChanged:
                    // Hangup stays enabled for every hook state except Offline.
                    var enabled = !(e.Event.Cast<HookStateChangedEventModel>().HookState == HookState.Offline);
                    UiContext.Execute(() => { _focusDialingForm.IsHangupEnabled = enabled; });
                    break;

                case EventType.DeviceConfigurationChanged:
                    UiContext.Execute(() =>
                        _focusDialingForm.IsHangupVisible = _addinHost.TelephonyDevices.ToEnumerableWithNullCheck().Any());
                    break;
            }
        }

        private void FocusDialingFormOnDismiss(object sender, EventArgs e)
        {
            var form = (FocusDialingForm)sender;
            // Storing the target handle makes DoFocusDialing ignore that window, so the form does
            // not pop back up on the next tick.
            _lastDismissedWindow = form.TargetHandle;
            UiContext.Execute(() => { form.HideWindow(); });
        }

        private void FocusDialingFormOnMakeCall(object sender, EventArgs e)
        {
            Logger.Trace();
            var form = (FocusDialingForm)sender;

            try
            {
                _addinHost.MakeCall(form.Tel);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Runs the sources in order, focus then app then clipboard, and stops at the first that
        /// shows a number. When focus or app dialing succeeds, the clipboard sequence number is
        /// refreshed. A copy made while that form is up is therefore treated as already seen, and
        /// clipboard dialing does not react to it later.
        /// </summary>
        private void DoDialingOnTimer(IAddinHost host, Configuration cfg)
        {
            // Make sure at most one specialized dialing active at a time
            var bnumber = false;

            // Priority 2: foreground
            if (cfg.FocusDialing)
            {
                bnumber = DoFocusDialing();

                if (bnumber)
                    _clipboardNumber = User32.GetClipboardSequenceNumber();
            }


            // Priority 3: customize
            if (!bnumber && cfg.AppDialing)
            {
                bnumber = DoAppDialing(cfg.AppDialingInfos);

                if (bnumber)
                    _clipboardNumber = User32.GetClipboardSequenceNumber();
            }

            // Priority 4: clipboard
            if (!bnumber && cfg.ClipboardDialing)
            {
                bnumber = DoClipboardDialing();
            }
        }

        private void FocusDialingFormOnHangup(object sender, EventArgs e)
        {
            _addinHost.HangupFirstCall();
        }

        private bool DoClipboardDialing()
        {
            var clipboardNumber = User32.GetClipboardSequenceNumber();

            // The sequence number changes on every clipboard write, so the clipboard is read only
            // after a new copy.
            if (clipboardNumber == _clipboardNumber)
                return false;


            var text = Utils.GetTextViaClipboard();
            if (string.IsNullOrEmpty(text))
                return false;
            // Text with a carriage return is multi-line and is rejected. These early returns leave
            // _clipboardNumber unchanged, so the same content is read again on the next tick.
            if (text.Contains('\r'))
                return false;

            var number = _addinHost.ParseNumber(text);
            if (number?.IsValid == true)
            {
                Analyst.Current.TrackEvent("Dialing.Clipboard.Detected");

                if (_hostComposing)
                {
                    // Composing is handed to the host off the UI thread so the polling tick is not
                    // held up.
                    Task.Run(() => _addinHost.ComposeCall(number.DialString));
                }
                else
                {
                    UiContext.Execute(() =>
                    {
                        // One ComposingForm is reused across detections; its FormClosed handler
                        // clears the field so the next detection builds a fresh one.
                        if (_composingForm == null)
                        {
                            _composingForm = new ComposingForm();
                            _composingForm.FormClosed += (sender, args) => { _composingForm = null; };
                            _composingForm.TopMost = true;
                            _composingForm.MakeCallClicked += async (sender, args) =>
                            {
                                var f = sender.Cast<Form>();
                                // The number travels to the click handler through Tag, which is
                                // set just below each time a new number is shown.
                                var n = f.Tag.Cast<PhoneNumber>();
                                try
                                {
                                    await _addinHost.MakeCall(n.DialString).ConfigureAwait(true);
                                    // The form closes only after MakeCall finishes without
                                    // throwing; on failure it stays open and the error is logged.
                                    f.Close();
                                }
                                catch (Exception ex)
                                {
                                    Logger.Exception(ex);
                                }
                            };
                        }

                        _composingForm.NumberToDial = number.DisplayTel;
                        _composingForm.Tag = number;
                        _composingForm.Show();
                        _composingForm.Activate();
                        _composingForm.BringToFront();
                    });
                }
            }

            // Any new clipboard content that reaches this point is marked as handled, valid number
            // or not.
            _clipboardNumber = clipboardNumber;

            return true;
        }

        private bool DoFocusDialing()
        {
            var window = Window.GetFocusedWindow();
            if (window == null)
                return false;

            // The engine's own windows, including the dialing form itself, are never treated as
            // sources.
            if (window.BelongsToTheCurrentProcess)
                return false;

            var text = window.GetText();
            if (window.Handle == _lastDismissedWindow)
                return false;

            // Returns true only when UpdateDialingForm shows the form for this window.
            return UpdateDialingForm(window.Handle, text);
        }

        private bool DoAppDialing(IList<AppDialingInfo> infos)
        {
            if (infos.Count == 0)
                return false;

            // window under mouse 
            var window = Window.FromPoint(Cursor.Position);
            if (window.BelongsToTheCurrentProcess)
                return false;

            var number = false;
            var className = window.GetClassName();

            // Entries are matched first by window class and then by process name, both
            // case-insensitive. The first entry matching both decides, and an entry marked Exclude
            // suppresses dialing for that window.
            foreach (var info in infos.Where(w => w.ClassName.Equals(className, StringComparison.InvariantCultureIgnoreCase)))
            {
                var processName = window.GetProcessName();
                if (info.ProcessName.Equals(processName, StringComparison.InvariantCultureIgnoreCase))
                {
                    number = !info.Exclude;
                    break;
                }
            }

            // A window with no matching entry, or an excluded one, passes null to
            // UpdateDialingForm in place of its own text.
            var text = number ? window.GetText() : null;
            return UpdateDialingForm(window.Handle, text);
        }

        /// <summary>
        /// Shows the focus dialing form beside the given window when its text parses to a valid
        /// number and the window is shorter than MinWindowHeight. Otherwise it hides a form shown
        /// earlier and returns false.
        /// </summary>
        private bool UpdateDialingForm(IntPtr handle, string text)
        {
            if (_lastText != text)
            {
                _number = _addinHost.ParseNumber(text);
                _lastText = text;
            }

            if (_number != null)
                if (_number.IsValid)
                {
                    User32.GetWindowRect(handle, out var rect);
                    // The height check keeps the form to small input fields. For example, a 25 px
                    // high edit box shows it and a 700 px editor does not.
                    if (rect.Height < MinWindowHeight)
                    {
                        Analyst.Current.TrackEvent("Dialing.Focus.Detected");

                        var tel = _number.DialString;
                        UiContext.Execute(() => _focusDialingForm.Change(handle, (Rectangle)rect, tel));
                        _lastFocusWindow = handle;
                        return true;
                    }
                }

            // Moving to a different window clears the dismissed handle, so the dismissed window
            // can show the form again later.
            if (handle != _lastFocusWindow)
                _lastDismissedWindow = IntPtr.Zero;

            // was focus dialing before
            if (_lastFocusWindow != IntPtr.Zero)
                // then hides it
                UiContext.Execute(UiHide);

            void UiHide()
            {
                _focusDialingForm.HideWindow();
            }

            // Reset after hiding, so the next tick without a number does not ask the UI to hide
            // again.
            _lastFocusWindow = IntPtr.Zero;
            return false;
        }


        private void ExtractOcrData()
        {
            // Only the folder's existence is checked, so data already in place, even partly, is
            // never extracted again.
            if (Directory.Exists(TessDataFolder))
                return;

            var archivePath = Path.GetTempFileName();
            File.WriteAllBytes(archivePath, Resources.eng);
            ZipFile.ExtractToDirectory(archivePath, TessDataFolder);
        }

        private void OcrFormOnMakeCall(object sender, EventArgs e)
        {
            var of = (OcrForm)sender;
            Logger.Trace();
        }

        public void Dispose()
        {
            // Only the focus dialing form is disposed here.
            _focusDialingForm?.Dispose();
        }
    }
}
