/*
 * Connects a meeting-detection engine to the add-in host. Load reads a JSON configuration into
 * SmartBusyLogic and starts the engine only when that logic is enabled and valid. Each detected
 * availability is then sent first to the host and then to the smart-busy logic, on a background
 * task. Unload stops the engine.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Misc;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace Addin.MeetingDetection
{
    public abstract class BaseMeetingDetectionAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        private readonly IMeetingDetectionEngine _engine;
        /// <summary>
        /// Built only by Load from a non-empty configuration, and Load starts the engine only after
        /// assigning it.
        /// </summary>
        private SmartBusyLogic _smartBusyLogic;

        protected const string AddinId = "MeetingDetectionAddin";
        protected const string AddinDescription = "Meeting detection";

        protected BaseMeetingDetectionAddin(IAddinHost addinHost, IMeetingDetectionEngine engine) : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
            _engine = engine;
            // The handler is attached before Load runs, but events are expected only once Load has
            // started the engine and built _smartBusyLogic.
            _engine.AvailabilityDetected += OnAvailabilityDetected;
        }

        private void OnAvailabilityDetected(object sender, AvailabilityDetectedEventArgs e)
        {
            // Runs off the engine's event thread. The host's availability change is awaited before
            // the smart-busy update begins.
            Task.Run(async () =>
            {
                await _addinHost.ChangeAvailability(e.Availability);
                await _smartBusyLogic.Update(e.Availability);
            });
        }

        public override Task Load(string cfg)
        {
            Logger.Trace($"cfg: {cfg}");
            Analyst.Current.TrackEvent("Addin.MeetingDetection", null);
            // An empty configuration leaves the add-in idle: no smart-busy logic is built and the
            // engine is not started.
            if (cfg.IsNullOrEmpty()) return Task.CompletedTask;
            var c = cfg.DeserializeFromJson<Configuration>();
            _smartBusyLogic = new SmartBusyLogic(_addinHost)
            {
                WhenOnMeeting = c.WhenAMeetingIsInProgress,
                Destination = c.Destination
            };
            if (_smartBusyLogic.IsEnabled && _smartBusyLogic.IsValid)
            {
                _engine.Start();
            }
            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            _engine.Stop();
            return Task.CompletedTask;
        }
    }

    [Serializable]
    public class Configuration
    {
        public bool WhenAMeetingIsInProgress { get; set; }
        public string Destination { get; set; }
        /// <summary>
        /// Save and Load round-trip both properties as compact, unindented JSON.
        /// </summary>
        public string Save() => this.SerializeToJson(Formatting.None);
        public static Configuration Load(string str) => str.DeserializeFromJson<Configuration>();
    }
}
