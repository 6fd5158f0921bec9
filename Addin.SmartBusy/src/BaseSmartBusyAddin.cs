/*
 * Drives SmartBusyLogic from the host's availability changes according to a JSON configuration
 * string. Load copies the three settings into the logic. If the logic reports itself enabled and
 * valid, Load subscribes to host events and immediately runs an update with the current
 * availability. Otherwise it disables the logic if it was busy and unsubscribes. Each later
 * availability-change event starts an update on a thread-pool task, and Unload unsubscribes.
 */
using IXRIRIX.AddinHost;
using System.Threading.Tasks;
using IXRIRIX.AddinHost.Misc;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Analytics;

namespace Addin.SmartBusy
{
    public abstract class BaseSmartBusyAddin : AddinBase
    {
        private readonly IAddinHost _host;
        protected const string AddinDescription = "Smart Busy Addin";
        private Configuration _cfg;
        private readonly SmartBusyLogic _smartBusyLogic;

        public BaseSmartBusyAddin(IAddinHost host) : base("SmartBusyAddin", AddinDescription)
        {
            _host = host;
            _smartBusyLogic = new SmartBusyLogic(_host);
        }

        public override Task Load(string strCfg)
        {
            // A null or empty configuration returns early, leaving the previous settings and event
            // subscription as they were.
            if (strCfg.IsNullOrEmpty())
            {
                return Task.CompletedTask;
            }

            _cfg = Configuration.Load(strCfg);
            _smartBusyLogic.WhenBusyOrDnd = _cfg.WhenBusyOrDnd;
            _smartBusyLogic.WhenOnCallOrConference = _cfg.OnCallOrConference;
            _smartBusyLogic.Destination = _cfg.Destination;

            if (_smartBusyLogic.IsEnabled && _smartBusyLogic.IsValid)
            {
                Analyst.Current.TrackEvent("Addin.SmartBusy", null);
                // Removing the handler before adding it keeps repeated Load calls from attaching
                // it twice.
                _host.Event -= HostOnEvent;
                _host.Event += HostOnEvent;
                // The task is not awaited, so Load returns before this first update finishes.
                Task.Run(() => DoWork(_host.Availability));
            }
            else
            {
                if (_smartBusyLogic.WasBusy)
                {
                    Task.Run(() => _smartBusyLogic.Disable());
                }
                _host.Event -= HostOnEvent;
            }
            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            _host.Event -= HostOnEvent;
            return Task.CompletedTask;
        }

        private void HostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            EventModel h = e.Event;
            switch (h)
            {
                case AvailabilityChangedEventModel av:
                    // The payload is read through the generic event type, and the update runs off
                    // the event-raising thread.
                    Task.Run(() => DoWork(((EventModel<AvailabilityPair>)av).Payload));
                    break;
            }
        }

        private Task DoWork(AvailabilityPair av)
        {
            return _smartBusyLogic.Update(av.Availability);
        }
    }
}
