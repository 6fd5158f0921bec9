/*
 * Watches global key presses and runs make-call, answer or hang-up when a configured hotkey
 * combination is pressed. Load parses the configuration, resolves the three hotkeys, reports which
 * ones have a key assigned, and installs a KeyboardHook on the UI context; an empty configuration
 * installs nothing. Each key press is compared with the hotkeys using the current Ctrl and Shift
 * state. A match is marked handled and its action is queued on the UI context with the hook
 * handler detached while it runs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Addins.Windows.Controls;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Windows;
using IXRIRIX.Common.Windows.Native;
using IXRIRIX.Common.Windows.Native.Hooks;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Constants;

using static IXRIRIX.Common.Addin.Hotkey.Configuration;

namespace IXRIRIX.Addins.Windows
{
    [AddinDescription("HotkeyAddin", Description = AddinDescription)]
    public class HotkeyAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        private const string AddinDescription = "Hot keys";

        /// <summary>
        /// Created and subscribed on the UI context in Load and disposed there in Unload; null
        /// before Load.
        /// </summary>
        private KeyboardHook? _keyboardHook;

        /// <summary>
        /// Resolved by Hotkey.Find in Load before the hook exists; OnKeyDown reads them without a
        /// null check.
        /// </summary>
        private Hotkey _makeCallHotkey;
        private Hotkey _answerHotkey;
        private Hotkey _hangupHotkey;

        public HotkeyAddin(IAddinHost addinHost) : base(nameof(HotkeyAddin), AddinDescription)
        {
            _addinHost = addinHost;
        }

        public override Task Load(string cfg)
        {
            if (cfg.IsNullOrEmpty())
            {
                return Task.CompletedTask;
            }

            var configuration = Common.Addin.Hotkey.Configuration.Load(cfg);

            _makeCallHotkey = Hotkey.Find(configuration.MakeCallHotkey);
            _answerHotkey = Hotkey.Find(configuration.AnswerHotkey);
            _hangupHotkey = Hotkey.Find(configuration.HangupHotkey);

            // Analytics records, for each hotkey, only whether a key id is assigned (True or
            // False), not which key it is.
            IDictionary<string, string> dets = ((IDictionary<string, string>)DictionaryUtils.CreateStringDictionary()).AddInline
                ("MakeCall", (_makeCallHotkey.KeyId.IsNullOrEmpty() == false).ToString())
                .AddInline("Answer", (_answerHotkey.KeyId.IsNullOrEmpty() == false).ToString())
                .AddInline("Hangup", (_hangupHotkey.KeyId.IsNullOrEmpty() == false).ToString());

            Analyst.Current.TrackEvent("Addin.Hotkeys", dets);

            UiContext.Execute(() =>
            {
                _keyboardHook = new KeyboardHook();
                _keyboardHook.KeyDown += OnKeyDown;
            });
            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            UiContext.Execute(() =>
            {
                if (_keyboardHook != null)
                {
                    _keyboardHook.KeyDown -= OnKeyDown;
                    _keyboardHook.Dispose();
                }
            });
            return Task.CompletedTask;
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new HotkeyConfigControl(this);
        }

        /// <summary>
        /// Unsubscribes from the hook while the action runs and resubscribes in finally, so key
        /// presses during the action are not treated as hotkeys, and the handler comes back even if
        /// the action throws.
        /// </summary>
        private void DoActionAsync(Action a)
        {
            UiContext.ExecuteUiNonblockingAsync(() =>
            {
                _keyboardHook!.KeyDown -= OnKeyDown;
                try
                {
                    a();
                }
                finally
                {
                    _keyboardHook.KeyDown += OnKeyDown;
                }
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Checks the three hotkeys in order and the first match wins, so when two share a
        /// combination only the earlier one runs. Only Ctrl and Shift are compared as modifiers.
        /// Handled is set up front and reset to false when nothing matches, so only matched keys
        /// are marked handled.
        /// </summary>
        private void OnKeyDown(object sender, KeyboardHook.KeyDownEventArgs e)
        {
            bool shift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            bool ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            string key = e.Key.ToString();

            e.Handled = true;
            if (_makeCallHotkey.IsPressed(ctrl, shift, key))
            {
                DoActionAsync(OnMakeCall);
            }
            else if (_answerHotkey.IsPressed(ctrl, shift, key))
            {
                DoActionAsync(OnAnswer);
            }
            else if (_hangupHotkey.IsPressed(ctrl, shift, key))
            {
                DoActionAsync(OnHangup);
            }
            else
            {
                e.Handled = false;
            }
        }

        private void OnHangup()
        {
            Logger.Trace();
            _addinHost.HangupFirstCall();
        }

        private void OnAnswer()
        {
            Logger.Trace();
            _addinHost.AnswerRingingCall();
        }

        private void OnRecordSuspend()
        {
            Logger.Trace();
            _addinHost.RecordSuspend();
        }

        private void OnRecordResume()
        {
            Logger.Trace();
            _addinHost.RecordResume();
        }

        /// <summary>
        /// Takes text through the clipboard helper and, when it is not empty, asks the host to dial
        /// it. A host failure is logged rather than thrown, and empty text only logs.
        /// </summary>
        private void OnMakeCall()
        {
            Logger.Trace();
            var text = Utils.GetTextViaClipboard(true);
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    _addinHost.MakeCall(text, false);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            }
            else
            {
                Logger.Debug("Clipboard text is empty");
            }
        }
    }
}
