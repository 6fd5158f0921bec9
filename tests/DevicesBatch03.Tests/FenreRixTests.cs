using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.FenreRix (4PSA VoipNow) against stubs/StubServers/Crm/VoipNow.cs on voipnow.example: the unified API, the SOAP
    // user agent and the branding's supplementary extensions service; the device polls the calls on each keep-alive.
    [Collection("App")]
    public class FenreRixTests
    {
        private const string Server = "http://voipnow.example";
        private readonly App _app;

        public FenreRixTests(App app)
        {
            _app = app;
            Devices.Brand("FenreRixSupplementaryClientString", Server);
        }

        private IDevice Load(string token, Action<IDevice> beforeLoad = null) =>
            Devices.Load(_app, DeviceType.FenreRix, new DeviceLoadInfo { Id = "vn-" + Guid.NewGuid().ToString("N"), Host = Server, AccessToken = AccessToken.Permanent(token) }, beforeLoad);

        private static string Network(string path, string json = null)
        {
            using (var http = new HttpClient())
            {
                var res = json == null ? http.GetAsync(Server + path).Result
                    : http.PostAsync(Server + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                return res.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }
        }

        [Fact]
        public void SignsInListsExtensionsMakesAndEndsCallsAndReadsCallRecords()
        {
            var alice = Load("vn-alice-token");
            try
            {
                App.Until(() => alice.IsReady);
                Assert.Equal("201", alice.OwnerContactInt.Tel);
                Assert.Equal("Alice Adams", alice.OwnerContactInt.DisplayName);
                Assert.Equal("+442071002201", alice.OwnerContactExt.Tel);

                var peers = alice.PeerFeature().FetchPeers().Result;
                Assert.Contains(peers, p => p.Id == "502" && p.Contact.DisplayName == "Bob Brown" && p.Contact.Tel == "202");
                Assert.Contains(peers, p => p.Id == "503");

                var dest = "+44" + DateTime.UtcNow.Ticks % 100000000;
                var call = alice.TelephonyFeature().MakeCall(dest).Result;
                Assert.Equal(CallState.Dialing, call.CallState);
                Assert.Contains(dest, Network("/network/calls"));
                call.Hangup().Wait();
                Assert.Null(Devices.CallTo(alice, dest));
                Assert.DoesNotContain(dest, Network("/network/calls"));

                var history = ((ICallHistoryFeature)alice.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == dest);
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.Tel == "+4930123456");
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void IncomingCallShowsOnTheNextPollAndIsEnded()
        {
            var alice = Load("vn-alice-token");
            try
            {
                App.Until(() => alice.IsReady);
                var caller = "+49" + DateTime.UtcNow.Ticks % 100000000;
                Network("/network/calls", "{\"to\":\"201\",\"from\":\"" + caller + "\"}");
                App.Until(() => Devices.CallTo(alice, caller)?.CallState == CallState.Ringing, 45000);
                var call = Devices.CallTo(alice, caller);
                Assert.Equal(CallDirection.Incoming, call.Direction);
                call.Hangup().Wait();
                Assert.Null(Devices.CallTo(alice, caller));
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void UnknownTokenLeavesTheDeviceOffline()
        {
            var first = false;
            var dev = Load("not-a-token", d => d.KeepAlive += (s, e) => first = true);
            try
            {
                App.Until(() => first);
                Assert.False(dev.IsReady);
                Assert.Null(dev.OwnerContactInt);
                Assert.Equal(HookState.Offline, dev.TelephonyFeature().HookState);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
