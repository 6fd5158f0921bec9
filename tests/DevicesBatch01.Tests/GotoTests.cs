using System;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.OAuth;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.Goto against stubs/StubServers/Crm/Goto.cs (api.jive.com, realtime.jive.com, iam.servers.getgo.com).
    [Collection("App")]
    public class GotoTests
    {
        private const string Network = "https://realtime.jive.com/network/calls";
        private readonly App _app;

        public GotoTests(App app)
        {
            _app = app;
        }

        // The signed-in token as GotoProvider's OAuth login leaves it, and the device profile's lines as dialing endpoints.
        private IDevice Load(string token)
        {
            OAuthFlow.SaveAcessTokenToPreferences(new AccessToken(token, null, DateTime.UtcNow.AddHours(1)), "Goto");
            return Devices.Load(_app, DeviceType.Goto, new DeviceLoadInfo
            {
                Id = "goto-" + Guid.NewGuid().ToString("N"), InternalTel = "1001", ExternalTel = "+15550001001", OwnerName = "Alice Adams",
                DialingEndpoints = new[]
                {
                    new DialingEndpointInfo("1001", "line-1", "Alice desk", DeviceClass.Phone, true),
                    new DialingEndpointInfo("1002", "line-2", "Alice mobile", DeviceClass.Phone, true) { Ordinal = 1 }
                }
            });
        }

        [Fact]
        public void SignsIn_MakesCallsFromALine_FollowsCallEvents_ListsCallHistory()
        {
            var gotoDevice = Load("goto-token");
            try
            {
                App.Until(() => gotoDevice.IsReady);
                Assert.Equal("1001", gotoDevice.OwnerContactInt.Tel);
                var phone = gotoDevice.TelephonyFeature();

                // Make call from the desk line: the line rings first (auto-answered), then the far end answers and hangs up.
                var dest = "+1555" + DateTime.UtcNow.Ticks % 10000000;
                Assert.Null(phone.MakeCall(dest, phone.DialingEndpoints.First(e => e.LineId == "line-1")).Result);
                App.Until(() => Devices.CallTo(gotoDevice, dest)?.CallState == CallState.Ringback);
                var call = (Device.Goto.GotoCall)Devices.CallTo(gotoDevice, dest);
                Assert.Equal(CallDirection.Outgoing, call.Direction);
                var leg = "{\"legId\":\"" + call.CurrentState.LegId + "\",\"state\":\"";
                Devices.Post(Network, leg + "ANSWERED\"}");
                App.Until(() => call.CallState == CallState.Connected);
                Devices.Post(Network, leg + "HUNGUP\"}");
                App.Until(() => phone.Calls.Length == 0);

                var history = ((ICallHistoryFeature)gotoDevice.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == dest && h.CallerContact.Tel == "1001" && h.IsAnswered);
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.DisplayName == "Dan Dale" && h.Duration == TimeSpan.FromSeconds(65));

                // An incoming call rings at the line and the caller hangs up.
                var caller = "+1444" + DateTime.UtcNow.Ticks % 10000000;
                Devices.Post(Network, "{\"line\":\"line-1\",\"number\":\"" + caller + "\"}");
                App.Until(() => Devices.CallTo(gotoDevice, caller)?.CallState == CallState.Ringing);
                var incoming = (Device.Goto.GotoCall)Devices.CallTo(gotoDevice, caller);
                Assert.Equal(CallDirection.Incoming, incoming.Direction);
                Devices.Post(Network, "{\"legId\":\"" + incoming.CurrentState.LegId + "\",\"state\":\"HUNGUP\"}");
                App.Until(() => phone.Calls.Length == 0);
            }
            finally
            {
                Devices.Unload(_app, gotoDevice);
            }
        }

        [Fact]
        public void RefusedTokenLeavesTheDeviceNotReady()
        {
            var gotoDevice = Load("expired-token");
            try
            {
                App.Until(() => gotoDevice.TelephonyFeature().HookState == HookState.NoMonitor);
                Assert.False(gotoDevice.IsReady);
            }
            finally
            {
                Devices.Unload(_app, gotoDevice);
            }
        }
    }
}
