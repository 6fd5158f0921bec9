/*
 * Drives a busylight lamp from the add-in host's hook state and availability. Load connects a
 * BusylightDriver, subscribes to its attachment changes and to host events, and applies the
 * current state at once. Later hook-state or availability events, and each transition to Attached,
 * re-run HandleHookState, which maps the pair to a conceptual color and then to a lamp color or
 * pattern. Unload drops the host subscription and disconnects the driver. Every call into
 * HandleHookState, Connect and Disconnect runs inside UiContext.Execute.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

namespace Addin.Busylight
{
    public abstract class BaseBusylightAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;

        public const string AddinId = "BusylightAddin";
        public const string AddinDescription = "BusyLight";

        /// <summary>
        /// Delegates to the driver, so it reads Unknown until Load has connected it.
        /// </summary>
        public AttachedState AttachedState
        {
            get { return _busylightDriver.AtachedState; }
        }

        /// <summary>
        /// Reads "Loaded" during Load, then the hook state's name after each HandleHookState, and
        /// "Unloaded" after Unload.
        /// </summary>
        public string SimpleState { get; private set; } = "Unknown";

        private readonly BusylightDriver _busylightDriver = new BusylightDriver();

        public BaseBusylightAddin(IAddinHost addinHost)
            : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
        }

        public override Task Load(string cfg)
        {
            if (UcEnvironment.DisableBusyLight)
            {
                return Task.CompletedTask;
            }

            UiContext.Execute(() =>
            {
                Logger.Trace("cfg: " + cfg);

                SimpleState = "Loaded";

                // Connect sets the attached state before the handler below is subscribed, so that
                // first AttachedChanged is missed; the direct HandleHookState call applies the
                // current state instead.
                _busylightDriver.Connect();

                _busylightDriver.AttachedChanged += BusylightDriverOnAttachedChanged;
                HandleHookState(_addinHost.HookState, _addinHost.Availability);
                _addinHost.Event += AddinHostOnEvent;
            });

            return Task.CompletedTask;
        }


        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            // Either event type re-reads both current values from the host, not from the event, so
            // the full state is re-applied.
            if ((e.Event is IXRIRIX.AddinHost.Models.HookStateChangedEventModel) || 
                (e.Event is IXRIRIX.AddinHost.Models.AvailabilityChangedEventModel))
            {
                UiContext.Execute(() =>
                    {
                        HandleHookState(_addinHost.HookState, _addinHost.Availability);
                    });
            }
        }

        private void BusylightDriverOnAttachedChanged(object sender, EventArgs e)
        {
            // Detaching needs no action; on attach, the state is re-applied so the new lamp shows
            // it without waiting for a host event.
            if (_busylightDriver.AtachedState == AttachedState.Attached)
            {

                // Track successful attachment to analytics

                IXRIRIX.Common.Analytics.Analyst.Current.TrackEvent("Addin.Busylight");
                

                UiContext.Execute(() =>
                    {
                        HandleHookState(_addinHost.HookState, _addinHost.Availability);
                    });
            }
        }

        public override Task Unload()
        {
            UiContext.Execute(() =>
                {
                    Logger.Trace("");
                    SimpleState = "Unloaded";

                    // Unsubscribing stops host events from driving the lamp once the driver is
                    // disconnected.
                    _addinHost.Event -= AddinHostOnEvent;

                    _busylightDriver.Disconnect();
                });

            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Example: a pair mapping to Busy pulses red, Yellow blinks red with interval 5, and any
        /// unlisted conceptual color turns the lamp off.
        /// </summary>
        void HandleHookState(HookState hs, IXRIRIX.Common.Core.AvailabilityPair av)
        {
            SimpleState = hs.ToString();
            switch (ColorUtils.PickConceptualColor(hs, av.Availability))
            {
                case ConceptualColor.Warning:
                    _busylightDriver.SetColor(Color.Yellow);
                    break;
                case ConceptualColor.Emergency:
                    _busylightDriver.Blink(Color.Yellow, 2);
                    break;
                case ConceptualColor.Red:
                    _busylightDriver.SetColor(Color.Red);
                    break;
                case ConceptualColor.Busy:
                    _busylightDriver.Pulse(Color.Red);
                    break;
                case ConceptualColor.Event:
                    _busylightDriver.SetColor(Color.Green);
                    break;
                case ConceptualColor.Yellow:
                    _busylightDriver.Blink(Color.Red, 5);
                    break;
                default:
                    _busylightDriver.LampOff();
                    break;
            }
        }
    }
}
