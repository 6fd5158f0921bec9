// Stand-in for the user's SIP line at the PBX: a device whose presence (read/write) and call settings (do not disturb,
// forwarding always) live in memory; every setting the program pushes is recorded in Told.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;
using IXRIRIX.Common.Exceptions;

namespace SipPhone
{
    public class SipPhone : DeviceBase
    {
        public readonly ConcurrentQueue<IProfileSetting> Told = new ConcurrentQueue<IProfileSetting>();
        public readonly ConcurrentDictionary<Type, IProfileSetting> Settings = new ConcurrentDictionary<Type, IProfileSetting>();
        private readonly Line _line;

        public SipPhone() : base(DeviceType.Sip)
        {
            _line = new Line(this);
            Settings[typeof(DoNotDisturbProfileSetting)] = new DoNotDisturbProfileSetting();
            Settings[typeof(CallForwardingAlwaysProfileSetting)] = new CallForwardingAlwaysProfileSetting();
        }

        public AvailabilityPair Availability { get; private set; } = new AvailabilityPair(IXRIRIX.Common.Availability.Available);

        public override IFeature GetFeature(FeatureType type) =>
            type == FeatureType.ProfileSettings || type == FeatureType.Peer ? _line : null;

        protected override Task<object> InnerLoad(DeviceLoadInfo loadInfo) => Task.FromResult<object>(null);

        protected override Task InnerUnload(bool reset) => Task.CompletedTask;

        protected override Task KeepAliveProc(KeepAliveState arg)
        {
            IsReady = true;
            throw new TerminateKeepAliveException("No keep alive", null);
        }

        private class Line : PeerFeature<SipPhone>, IProfileSettingsFeature
        {
            public Line(SipPhone phone) : base(phone)
            {
            }

            public override PeerFeatureCap[] Caps => new[] { PeerFeatureCap.ReadMyAvailability, PeerFeatureCap.WriteMyAvailability };

            public override Task<AvailabilityPair> FetchMyAvailability() => Task.FromResult(Device.Availability);

            public override Task UpdateMyAvailability(AvailabilityPair availability)
            {
                Device.Availability = availability;
                OnMyAvailabilityChanged(availability);
                return Task.CompletedTask;
            }

            // The PBX hands out a copy: the program's changes reach it only through UpdateSetting.
            public Task<IProfileSetting> FetchSetting(Type settingType) =>
                Task.FromResult((IProfileSetting)Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(Device.Settings[settingType]), settingType));

            public Task<IProfileSetting[]> FetchSettings() => Task.WhenAll(Device.Settings.Keys.Select(FetchSetting));

            public Task UpdateSetting(IProfileSetting callSetting)
            {
                Device.Settings[callSetting.GetType()] = callSetting;
                Device.Told.Enqueue(callSetting);
                return Task.CompletedTask;
            }

            public override Task<Peer[]> FetchPeers() => Task.FromResult(new Peer[0]);

            public override Task<Peer> FetchPeerById(string id) => Task.FromResult<Peer>(null);

            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer) => Task.FromResult(MonitorResult.Valid);

            protected override Task InnerUnmonitorPeer(Peer peer) => Task.CompletedTask;
        }
    }
}
