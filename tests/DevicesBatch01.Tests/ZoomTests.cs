using System;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.Zoom against stubs/StubServers/Crm/Zoom.cs (api.zoom.us REST, events websocket of WebsocketServerString).
    [Collection("App")]
    public class ZoomTests
    {
        private const string Events = "https://wsproxy.galnotec.com/zoom/events";
        private readonly App _app;

        public ZoomTests(App app)
        {
            _app = app;
            Devices.Brand("WebsocketServerString", "wss://wsproxy.galnotec.com/zoom");
        }

        private IDevice Load(string token) => Devices.Load(_app, DeviceType.Zoom, new DeviceLoadInfo
        {
            Id = "zoom-" + token, InternalTel = "101", ExternalTel = "+4420100", OwnerName = "Alice Adams",
            AccessToken = new AccessToken(token, null, DateTime.UtcNow.AddHours(1))
        });

        private static string PhoneEvent(string name, string id, string callerExt, string callerTel, string calleeExt, string calleeTel) =>
            "{\"event\":\"" + name + "\",\"payload\":{\"account_id\":\"a1\",\"object\":{\"call_id\":\"" + id + "\",\"caller\":{\"extension_number\":\"" + callerExt
            + "\",\"phone_number\":\"" + callerTel + "\"},\"callee\":{\"extension_number\":\"" + calleeExt + "\",\"phone_number\":\"" + calleeTel + "\"}}}}";

        [Fact]
        public void SignsInListsPeersAndCallHistory_MakesCallsAndFollowsTheirEvents()
        {
            var zoom = Load("zoom-token");
            try
            {
                App.Until(() => zoom.IsReady);
                Assert.Equal("101", zoom.OwnerContactInt.Tel);

                var peers = zoom.PeerFeature().FetchPeers().Result;
                Assert.Equal(new[] { "Alice Adams", "Bob Brown", "Carol Clark" }, peers.Select(p => p.Contact.DisplayName).ToArray());

                // Make call: handed to the Zoom dialer through its URL scheme; the call then comes in through the events.
                Assert.Null(zoom.TelephonyFeature().MakeCall("+441234999").Result);
                Assert.Contains("zoomphonecall://+441234999?cat=seccall", _app.Desktop.Opened);
                Devices.Post(Events, PhoneEvent("phone.caller_ringing", "z1", "101", "", "", "+441234999"));
                App.Until(() => Devices.CallTo(zoom, "+441234999")?.CallState == CallState.Ringback);
                Devices.Post(Events, PhoneEvent("phone.caller_connected", "z1", "101", "", "", "+441234999"));
                App.Until(() => Devices.CallTo(zoom, "+441234999")?.CallState == CallState.Connected);

                // An incoming call rings, then ends; the ended call shows in the call history.
                Devices.Post(Events, PhoneEvent("phone.callee_ringing", "z2", "", "+4477000", "101", ""));
                App.Until(() => Devices.CallTo(zoom, "+4477000")?.CallState == CallState.Ringing);
                Assert.Equal(CallDirection.Incoming, Devices.CallTo(zoom, "+4477000").Direction);
                Devices.Post(Events, PhoneEvent("phone.callee_ended", "z2", "", "+4477000", "101", ""));
                Devices.Post(Events, PhoneEvent("phone.caller_ended", "z1", "101", "", "", "+441234999"));
                App.Until(() => zoom.TelephonyFeature().Calls.Length == 0);

                var history = ((ICallHistoryFeature)zoom.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.Tel == "+4477000");
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == "+441234999" && h.IsAnswered);
            }
            finally
            {
                Devices.Unload(_app, zoom);
            }
        }

        [Fact]
        public void RefusedTokenLeavesTheDeviceNotReady()
        {
            var zoom = Load("wrong-token");
            try
            {
                App.Until(() => zoom.TelephonyFeature().HookState == HookState.Failed);
                Assert.False(zoom.IsReady);
            }
            finally
            {
                Devices.Unload(_app, zoom);
            }
        }
    }
}
