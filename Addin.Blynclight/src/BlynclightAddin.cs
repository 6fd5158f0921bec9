/*
 * Drives a Blynclight USB lamp from the host's hook state. Load starts a 500 ms WinForms timer
 * that calls KeepAlive on each tick. KeepAlive attaches when a device appears: it initialises the
 * device, subscribes to host events and applies the current hook state. It detaches when the
 * device count falls to zero. Host hook-state events are sent to the UI context and turned into
 * lamp colours by HandleHookState, and Unload stops the timer and unsubscribes.
 */
using System;
using System.Windows.Forms;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using Blynclight;
using System.Drawing;
using IXRIRIX.Common;
using IXRIRIX.Common.Platform;
using System.Threading.Tasks;

namespace Addin.Blynclight
{
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class BlynclightAddin : AddinBase
    {
        /// <summary>
        /// Status text: "Unknown" until attach, "Loaded" on attach, then the name of each applied
        /// hook state, and "Unloaded" after Unload.
        /// </summary>
        public string SimpleState { get; private set; } = "Unknown";
        private readonly IAddinHost _addinHost;

        private readonly BlynclightController _blynclightController =
            new BlynclightController();

        /// <summary>
        /// KeepAlive tries to attach while this is Detached or Attaching. Once Attached, it only
        /// watches for the device count dropping to zero.
        /// </summary>
        internal AttachedState AttachedState { get; private set; }

        public BlynclightAddin(IAddinHost addinHost) : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
        }

        private const string AddinId = "BlynclightAddin";
        private const string AddinDescription = "Blynclight";

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this);
        }

        #region reconnect
        /// <summary>
        /// Milliseconds between device polls, so plugging or unplugging the lamp is noticed within
        /// about half a second.
        /// </summary>
        private const int ReconnectTimerInterval = 500;
        private Timer _reconnectTimer;
        #endregion

        public override Task Unload()
        {
            // The timer is created and torn down on the UI context, where Load also starts it.
            UiContext.Execute(() =>
            {
                if (_reconnectTimer != null)
                {
                    _reconnectTimer.Tick -= ReconnectTimerOnTick;
                    _reconnectTimer.Dispose();
                    // Nulling the field makes a second Unload skip the unhook and dispose.
                    _reconnectTimer = null;
                }

                SimpleState = "Unloaded";
                // Unload removes the host event handler, so hook state changes no longer reach
                // the lamp after this point.
                _addinHost.Event -= AddinHostOnEvent;
                AttachedState = AttachedState.Detached;
            });

            return Task.CompletedTask;
        }

        public override Task Load(string cfg)
        {
            UiContext.Execute(() =>
            {
                _reconnectTimer = new Timer
                {
                    Interval = ReconnectTimerInterval,
                    Enabled = true
                };
                _reconnectTimer.Tick += ReconnectTimerOnTick;
                // Runs once at once so an already plugged-in lamp attaches without waiting for the
                // first tick.
                KeepAlive();
            });
            return Task.CompletedTask;
        }

        private void KeepAlive()
        {
            var numberOfDevices = _blynclightController.NumberOfConnectedDevices();
            // An attach needs at least one connected device and a positive InitBlyncDevices
            // result. Otherwise it returns, and the next tick retries.
            if (AttachedState == AttachedState.Detached || AttachedState == AttachedState.Attaching)
            {
                if (numberOfDevices <= 0)
                {
                    return;
                }

                var init = _blynclightController.InitBlyncDevices();
                if (init <= 0)
                {
                    return;
                }
                Analyst.Current.TrackEvent("Addin.Busylight", null);

                SimpleState = "Loaded";
                AttachedState = AttachedState.Attached;

                // The handler is added only on this attach path and removed in the detach branch,
                // so each unplug and replug cycle subscribes it once.
                _addinHost.Event += AddinHostOnEvent;
                // Lights the lamp for the current state without waiting for the next change event.
                HandleHookState(_addinHost.HookState);
            }
            else if (numberOfDevices <= 0)
            {
                AttachedState = AttachedState.Detached;
                _addinHost.Event -= AddinHostOnEvent;
            }
        }

        private void ReconnectTimerOnTick(object sender, EventArgs e)
        {
            KeepAlive();
        }

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            var ev = e.Event;
            if (ev is HookStateChangedEventModel hs)
            {
                // Sent to the UI context, so lamp updates run where KeepAlive and the timer run.
                UiContext.Execute(() => HandleHookState(hs.HookState));
            }
        }

        private void HandleHookState(HookState hs)
        {
            SimpleState = hs.ToString();

            // Solid red means on a call, blinking red means ringing, green means on hook, and
            // blinking yellow means no device. Off hook and any other state turn the lamp off.
            switch (hs)
            {
                case HookState.NoDevice:
                    _blynclightController.Blink(Color.Yellow, 0);
                    break;
                case HookState.OffHook:
                    _blynclightController.LampOff(0);
                    break;
                case HookState.OnCall:
                    _blynclightController.SetColor(Color.Red, 0);
                    break;
                case HookState.OnHook:
                    _blynclightController.SetColor(Color.Green, 0);
                    break;
                case HookState.Ringing:
                    _blynclightController.Blink(Color.Red, 0);
                    break;
                default:
                    _blynclightController.LampOff(0);
                    break;
            }
        }
    }
}
