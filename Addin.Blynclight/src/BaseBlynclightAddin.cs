/*
 * Drives a Blynclight USB lamp from the host's phone hook state. Load starts a 500 ms Windows
 * Forms timer. Each tick, plus one immediate call, runs KeepAlive, which attaches once devices are
 * found and initialized and detaches when none remain. Only while attached is the class subscribed
 * to host events, so hook-state changes reach HandleHookState. HandleHookState maps each state to
 * a steady colour, a blink or off through the controller extensions at the end of the file. Unload
 * stops the timer and unsubscribes.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Blynclight;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Platform;

namespace Addin.Blynclight
{
    public abstract class BaseBlynclightAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        public const string AddinId = "BlynclightAddin";
        public const string AddinDescription = "Blynclight";

        /// <summary>
        /// Every lamp call in this class uses the extensions' default device index 0, so only the
        /// first device is driven.
        /// </summary>
        private readonly BlynclightController _blynclightController = new BlynclightController();

        /// <summary>
        /// Created in Load and disposed in Unload, so it is null before Load and after Unload.
        /// </summary>
        private Timer _reconnectTimer;

        /// <summary>
        /// Holds the hook state name while attached and "Unloaded" after Unload; detaching leaves
        /// the last value in place.
        /// </summary>
        public string SimpleState { get; private set; } = "Unknown";
        public AttachedState AttachedState { get; private set; }
        public BaseBlynclightAddin(IAddinHost addinHost)
            : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
        }

        public override Task Unload()
        {
            UiContext.Execute(() =>
            {
                if (_reconnectTimer != null)
                {
                    // The handler is removed before disposing so that no further tick runs
                    // KeepAlive.
                    _reconnectTimer.Tick -= ReconnectTimerOnTick;
                    _reconnectTimer.Dispose();
                    _reconnectTimer = null;
                }

                _addinHost.Event -= AddinHostOnEvent;
                SimpleState = "Unloaded";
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
                    Interval = 500,
                    Enabled = true,
                };
                _reconnectTimer.Tick += ReconnectTimerOnTick;
                // Checks once right away instead of waiting 500 ms for the first tick.
                KeepAlive();
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Acts only when the state changes: a detached lamp with zero devices and an attached lamp
        /// with devices both return without doing anything.
        /// </summary>
        private void KeepAlive()
        {
            var numberOfConnectedDevices = _blynclightController.NumberOfConnectedDevices();
            if (AttachedState == AttachedState.Detached || AttachedState == AttachedState.Unknown)
            {
                //attempt to connect
                if (numberOfConnectedDevices <= 0)
                {
                    return;
                }

                // A device can be counted and still fail to initialize; the state then stays
                // unattached and the next tick retries.
                var numberOfInitializedDevices = _blynclightController.InitBlyncDevices();
                if (numberOfInitializedDevices <= 0)
                {
                    return;
                }

                Analyst.Current.TrackEvent("Addin.Busylight");

                SimpleState = "Loaded";
                AttachedState = AttachedState.Attached;

                // The handler is added only on the move into Attached and removed on detach, so
                // unplugging and replugging a lamp leaves one subscription, not two.
                _addinHost.Event += AddinHostOnEvent;

                // Applies the current hook state at once, because no change event may arrive until
                // the state next changes.
                HandleHookState(_addinHost.HookState);
            }
            else
            {
                //check if still connected
                if (numberOfConnectedDevices <= 0)
                {
                    // The next tick sees Detached and tries to reconnect.
                    AttachedState = AttachedState.Detached;
                    _addinHost.Event -= AddinHostOnEvent;
                }
            }
        }

        private void ReconnectTimerOnTick(object sender, EventArgs e)
        {
            KeepAlive();
        }

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            var evt = e.Event;
            // Only hook-state changes are handled and other events fall through the switch; the
            // work goes through UiContext.Execute, as in Load and Unload.
            switch (evt)
            {
                case HookStateChangedEventModel hs:
                    UiContext.Execute(() => { HandleHookState(hs.HookState); });
                    break;
            }
        }

        private void HandleHookState(HookState hs)
        {
            // For example, HookState.Ringing sets SimpleState to "Ringing" and makes the lamp
            // blink red.
            SimpleState = hs.ToString();

            switch (hs)
            {
                case HookState.Offline:
                    _blynclightController.Blink(Color.Yellow);
                    break;
                case HookState.Unknown:
                    _blynclightController.LampOff();
                    break;
                case HookState.OffHook:
                    _blynclightController.SetColor(Color.Red);
                    break;
                case HookState.OnHook:
                    _blynclightController.SetColor(Color.Green);
                    break;
                case HookState.Ringing:
                    _blynclightController.Blink(Color.Red);
                    break;
                default:
                    _blynclightController.LampOff();
                    break;
            }
        }
    }

    public static class BlyncLightControllerExtensions
    {
        public static int NumberOfConnectedDevices(this BlynclightController c)
        {
            // Looks up the controller's non-public instance method LookForBlyncDevices, passes it
            // a boxed int, and then casts that box back as the count.
            var mi = c.GetType().GetMethod("LookForBlyncDevices", BindingFlags.NonPublic | BindingFlags.Instance);
            object numberBoundToPointer = 0; //this is a trick to ensure a pointer, as opposed to a value which is inaccessible with reflection
            mi.Invoke(c, new[] { numberBoundToPointer }); //this sets the number of connected devices in bound pointer
            return (int)numberBoundToPointer; //we can now collect the number of connected bylync devices from the pointer
        }

        public static void Blink(this BlynclightController c, Color color, int deviceIndex = 0)
        {
            // The colour is set before flashing starts, so the lamp flashes in the requested
            // colour.
            c.TurnOnRGBLights(deviceIndex, color.R, color.G, color.B);
            c.SelectLightFlashSpeed(deviceIndex, 3);
            c.StartLightFlash(deviceIndex);
        }

        public static void SetColor(this BlynclightController c, Color color, int deviceIndex = 0)
        {
            // Stops any blink from Blink, for example when Ringing changes to OffHook, so the lamp
            // shows a steady colour.
            c.StopLightFlash(deviceIndex);
            c.TurnOnRGBLights(deviceIndex, color.R, color.G, color.B);
        }

        public static void LampOff(this BlynclightController c, int deviceIndex = 0)
        {
            c.StopLightFlash(deviceIndex);
            // Turns the lamp off by stopping the flash and then setting RGB to 0,0,0.
            c.TurnOnRGBLights(deviceIndex, 0, 0, 0);
        }
    }
}
