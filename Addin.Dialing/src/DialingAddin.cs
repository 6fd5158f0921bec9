/*
 * Watches other applications for phone numbers and offers to call or compose them through the
 * addin host. Load starts an optional screen-reading form on the UI thread and a background loop
 * that polls every half second. On each tick the loop tries the focused window, then the window
 * under the cursor for configured applications, then the clipboard, and stops at the first source
 * that finds a number. The two window sources share UpdateDialingForm, which keeps the last parsed
 * text, the window the dialing form is shown for, and the window the user dismissed. Unload stops
 * the screen reader and cancels and awaits the loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Platform.Win32.Api;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Native;
using IXRIRIX.Domain.Models;

namespace Addin.Dialing
{
    [AddinDescription(nameof(DialingAddin), Description = AddinDescription)]
    public class DialingAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;

        /// <summary>
        /// Milliseconds between polling ticks; the delay sits in a finally block, so a tick that
        /// throws still waits before the next one.
        /// </summary>
        private const int BackgroundTimerInterval = 500;

        /// <summary>
        /// The dialing form is shown only for windows whose rectangle is shorter than this, so tall
        /// windows holding a valid number are ignored.
        /// </summary>
        private const int MinWindowHeight = 200;

        private const string AddinDescription = "Dialing";

        private readonly FocusDialingForm _focusDialingForm;

        /// <summary>
        /// Clipboard sequence number already handled; the clipboard is read only when the system
        /// counter differs from it.
        /// </summary>
        private uint _clipboardNumber;

        private OcrForm _ocrForm;

        /// <summary>
        /// Text parsed last time, kept with its result in number so ParseNumber reruns only when
        /// the text changes.
        /// </summary>
        private string lastText;

        private PhoneNumber number;

        /// <summary>
        /// Handle the dialing form is currently shown for, or zero when it is hidden.
        /// </summary>
        private nint _lastFocusWindow = IntPtr.Zero;

        /// <summary>
        /// Window the user dismissed the form for; DoFocusDialing skips it until UpdateDialingForm
        /// handles a different window without showing the form.
        /// </summary>
        private nint _lastDismissedWindow = IntPtr.Zero;

        private RunningTask _backgroundWorker;

        public DialingAddin(IAddinHost addinHost) : base(nameof(DialingAddin), AddinDescription)
        {
            _addinHost = addinHost;
            _addinHost.Event += AddinHostOnHookStateChanged;
            _focusDialingForm = new FocusDialingForm();
            _focusDialingForm.Dismiss += FocusDialingFormOnDismiss;
            _focusDialingForm.MakeCall += FocusDialingFormOnMakeCall;
            _focusDialingForm.Hangup += FocusDialingFormOnHangup;
        }

        private void UpdateHangupButtonVisibility()
        {
            // The hangup button is visible only when the host reports at least one telephony
            // device.
            _focusDialingForm.IsHangupVisible = _addinHost.TelephonyDevices.ToEnumerableWithNullCheck().Any();
        }

        private void AddinHostOnHookStateChanged(object sender, AddinHostEventEventArgs e)
        {
            switch (e.Event.EventType)
            {
                // Hook changed => update Hangup button availability
                case EventType.HookStateChanged:
                    {
                        var hookState = e.Event.Cast<HookStateChangedEventModel>().HookState;

                        // The hangup button is enabled for every hook state other than On.
                        var enabled = hookState != HookState.On;
                        UiContext.Execute(() => _focusDialingForm.IsHangupEnabled = enabled);
                    }
                    break;

                // Devices changed => update Hangup button visibility.
                case EventType.TelephonyDevicesChanged:
                    // Visibility is recomputed on the UI thread because it changes form
                    // properties.
                    UiContext.Execute(UpdateHangupButtonVisibility);
                    break;
            }
        }

        private void FocusDialingFormOnHangup(object sender, EventArgs e)
        {
            _addinHost.HangupFirstCall();
        }

        private void FocusDialingFormOnMakeCall(object sender, EventArgs e)
        {
            Logger.Trace();

            // The cast assumes the event is raised by a FocusDialingForm.
            var f = (FocusDialingForm)sender;
            try
            {
                // A failing call is logged and not rethrown into the form's event.
                _addinHost.MakeCall(f.Tel, false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private void FocusDialingFormOnDismiss(object sender, EventArgs e)
        {
            var form = (FocusDialingForm)sender;
            // Recording the handle keeps later ticks from showing the form again over the same
            // window.
            _lastDismissedWindow = form.TargetHandle;
            UiContext.Execute(() => form.HideWindow());
        }

        public override async Task Unload()
        {
            //now dispose the target control on the main UI thread
            UiContext.Execute(() =>
            {
                // Capture is stopped before the form is disposed, on the UI thread that created
                // it.
                _ocrForm?.StopCapture();
                _ocrForm?.Dispose();
            });

            //now dispose the background worker
            await (_backgroundWorker?.CancelAndWait(true) ?? Task.CompletedTask);
            _backgroundWorker = null;
        }

        public override Task Load(string config)
        {
            // With an empty config nothing starts, and Unload then has no worker to cancel.
            if (config.IsNullOrEmpty())
                return Task.CompletedTask;

            var cfg = Configuration.Load(config);
            _lastFocusWindow = IntPtr.Zero;
            // Taking the current counter as the baseline keeps text copied before loading from
            // being dialed.
            _clipboardNumber = User32.GetClipboardSequenceNumber();

            var cols = ((IDictionary<string, string>)DictionaryUtils.CreateStringDictionary())
                                                       .AddInline("AppDialing", cfg.AppDialing.ToString())
                                                       .AddInline("ClipboardDialing", cfg.ClipboardDialing.ToString())
                                                       .AddInline("FocusDialing", cfg.FocusDialing.ToString())
                                                       .AddInline("ScreenReadDialing", cfg.OcrDialing.ToString());
            Analyst.Current.TrackEvent("Addin.Dialing", cols);

            if (cfg.OcrDialing)
            {
                try
                {
                    // Language data is extracted before the form is created, so a failed
                    // extraction skips the form and is logged below.
                    ExtractOcrData();
                    UiContext.Execute(() =>
                    {
                        _ocrForm = new OcrForm();
                        _ocrForm.MakeCall += OcrFormOnMakeCall;
                        _ocrForm.StartCapture();
                    });
                }
                catch (Exception e)
                {
                    // Screen reading that cannot start (no language data, or data the engine cannot load)
                    // is logged, and the other sources still run.
                    Logger.Exception(e);
                }
            }

            // Screen reading alone needs no polling loop.
            if (!cfg.ClipboardDialing && !cfg.FocusDialing && !cfg.AppDialing)
                return Task.CompletedTask;

            _backgroundWorker = RunningTask.Start(async token =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        DoDialingOnTimer(cfg);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    finally
                    {
                        // Once the token is cancelled, Task.Delay throws, and that exception
                        // leaves the loop.
                        await Task.Delay(BackgroundTimerInterval, token);
                    }
                }
            }, "DialingAddinThread");

            return Task.CompletedTask;
        }

        private void OcrFormOnMakeCall(object sender, EventArgs e)
        {
            Logger.Trace();

            var f = (OcrForm)sender;
            // A form with no recognised number places no call.
            if (f.Number != null)
            {
                Analyst.Current.TrackEvent("Dialing.ScreenRead.Dialed", null);
                try
                {
                    _addinHost.MakeCall(f.Number.DialString, false);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            }
        }

        public static readonly string TessDataFolder = Path.Combine(
           Path.GetDirectoryName(Application.ExecutablePath), "tessdata");

        private void ExtractOcrData()
        {
            // Any existing folder counts as extracted; otherwise the zipped resource goes through
            // a temporary file into the folder.
            if (Directory.Exists(TessDataFolder))
                return;

            var z = Path.GetTempFileName();
            File.WriteAllBytes(z, Properties.Resources.eng);
            ZipFile.ExtractToDirectory(z, TessDataFolder);
        }

        /// <summary>
        /// Sources are tried in a fixed order, and the first that returns true ends the tick. For
        /// example, if focus dialing shows a number, app and clipboard dialing are skipped, and the
        /// clipboard baseline is moved so a copy made meanwhile is not processed.
        /// </summary>
        private void DoDialingOnTimer(Configuration cfg)
        {
            var number = false;

            if (cfg.FocusDialing)
            {
                number = DoFocusDialing();

                if (number)
                    _clipboardNumber = User32.GetClipboardSequenceNumber();
            }

            if (!number && cfg.AppDialing)
            {
                number = DoAppDialing(cfg.AppDialingInfos);
                if (number)
                    _clipboardNumber = User32.GetClipboardSequenceNumber();
            }

            if (!number && cfg.ClipboardDialing)
            {
                number = DoClipboardDialing();
            }
        }

        private bool DoClipboardDialing()
        {
            //hlavne nech sa vyhodnoti ratanie s clipboardom, pretoze funkcia moze trvat. Vtedy resetuj clipboard number
            var currentClipNumber = User32.GetClipboardSequenceNumber();
            // An unchanged counter means nothing new was copied since the last handled change.
            if (currentClipNumber == _clipboardNumber)
            {
                return false;
            }

            var text = Utils.GetTextViaClipboard(false);
            // Returning here leaves the baseline unchanged, so the clipboard is read again on the
            // next tick.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var number = _addinHost.ParseNumber(text);
            if (number is { IsValid: true })
            {
                Analyst.Current.TrackEvent("Dialing.Clipboard.Detected", null);
                // International numbers are composed in E.164 form and others as their dial
                // string.
                _addinHost.ComposeCall(number.International ? number.E164 : number.DialString);
            }

            // The baseline advances for any non-empty text, even when it is not a valid number, so
            // the same content is not parsed twice.
            _clipboardNumber = currentClipNumber;
            return true;
        }

        private bool DoAppDialing(IList<Configuration.AppDialingInfo> infos)
        {
            // An empty rule list returns without calling UpdateDialingForm, so this path never
            // hides the form.
            if (infos.Count == 0)
                return false;

            // Uses the window under the mouse cursor and skips this process's own windows.
            var hWnd = Window.FromPoint(Cursor.Position);
            if (hWnd.BelongsToTheCurrentProcess)
                return false;

            var exclude = false;
            var className = hWnd.GetClassName();
            // Rules with no class name match any class; the first matching rule whose process name
            // matches decides. The local exclude becomes true only when that rule's Exclude is
            // false, and only then is the window text read.
            foreach (var info in infos.Where(w => w.ClassName.IsNullOrEmpty() || w.ClassName.Equals(className, StringComparison.InvariantCultureIgnoreCase)))
            {
                var processName = hWnd.GetProcessName();
                if (info.ProcessName.Equals(processName, StringComparison.InvariantCultureIgnoreCase))
                {
                    exclude = !info.Exclude;
                    break;
                }
            }

            var text = exclude ? hWnd.GetText() : null;
            // With no matching rule the text is null, and UpdateDialingForm then treats the window
            // as having no text.
            return UpdateDialingForm(hWnd.Handle, text);
        }

        private bool UpdateDialingForm(nint handle, string text)
        {
            if (lastText != text)
            {
                number = _addinHost.ParseNumber(text);
                lastText = text;
            }

            // The form is shown only for a valid number in a window shorter than MinWindowHeight.
            if (number != null && number.IsValid)
            {
                User32.GetWindowRect(handle, out var rect);

                if (rect.Height < MinWindowHeight)
                {
                    Analyst.Current.TrackEvent("Dialing.Focus.Detected", null);
                    var tel = number.DialString;
                    UiContext.Execute(() =>
                    {
                        // The form receives the target handle, its screen rectangle and the dial
                        // string captured before the UI call.
                        _focusDialingForm.Change(handle, (Rectangle)rect, tel);
                    });
                    _lastFocusWindow = handle;
                    return true;
                }
            }

            // Moving to another window clears the dismissal, so the dismissed window can show the
            // form again later.
            if (handle != _lastFocusWindow)
                _lastDismissedWindow = IntPtr.Zero;
            // The form is hidden only if it was shown, which avoids a UI call on every tick.
            if (_lastFocusWindow != IntPtr.Zero)
                UiContext.Execute(() => _focusDialingForm.HideWindow());
            _lastFocusWindow = IntPtr.Zero;
            return false;
        }

        private bool DoFocusDialing()
        {
            var window = Window.GetFocusedWindow();
            if (window == null)
                return false;

            if (window.BelongsToTheCurrentProcess)
                return false;

            var text = window.GetText();

            // A dismissed window returns false, which lets app and clipboard dialing run on this
            // tick.
            if (window.Handle == _lastDismissedWindow)
                return false;

            return UpdateDialingForm(window.Handle, text);
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new DialingAddinConfigControl(this);
        }
    }
}
