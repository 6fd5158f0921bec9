using System;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.Telepo against stubs/StubServers/Crm/Telepo.cs (web API on the configured server, websocket proxy of WebsocketServerString).
    [Collection("App")]
    public class TelepoTests
    {
        private const string Network = "https://wsproxy.galnotec.com/telepo/calls";
        private readonly App _app;

        public TelepoTests(App app)
        {
            _app = app;
            Devices.Brand("WebsocketServerString", "wss://wsproxy.galnotec.com/telepo");
        }

        private IDevice Load(string password) => Devices.Load(_app, DeviceType.Telepo, new DeviceLoadInfo
        {
            Id = "telepo-" + Guid.NewGuid().ToString("N"), Host = "https://api.telepo.com", Domain = "acme.example", Username = "alice", Password = password
        });

        private static Call Called(IDevice device, string tel) => device.TelephonyFeature().Calls.FirstOrDefault(c => c.CalledContact?.Tel == tel);

        private static string Event(string id, string state, string direction = null, string remote = null) =>
            "{\"user\":\"alice\",\"call_id\":\"" + id + "\",\"state\":\"" + state + "\"" + (direction == null ? "" : ",\"direction\":\"" + direction + "\",\"remote_number\":\"" + remote + "\"") + "}";

        [Fact]
        public void SignsIn_MakesAndHangsUpCalls_FollowsIncomingCalls_ListsCallHistory()
        {
            var telepo = Load("secret");
            try
            {
                App.Until(() => telepo.IsReady);
                Assert.Equal("+46101000101", telepo.OwnerContactInt.Tel);
                Assert.Equal("Alice Adams", telepo.OwnerContactInt.DisplayName);
                var phone = telepo.TelephonyFeature();

                // Make call: a remote call from the user's desktop client; it then shows through the proxy's events.
                var dest = "+4670" + DateTime.UtcNow.Ticks % 10000000;
                Assert.Null(phone.MakeCall(dest).Result);
                App.Until(() => Called(telepo, dest)?.CallState == CallState.Ringback);
                var call = Called(telepo, dest);
                Assert.Equal("+46101000101", call.CallerContact.Tel);
                Devices.Post(Network, Event(call.HostId, "CONFIRMED"));
                App.Until(() => call.CallState == CallState.Connected);
                call.Hangup().Wait();
                App.Until(() => phone.Calls.Length == 0);

                // An incoming call rings and the caller gives up: it is logged as missed.
                var caller = "+4672" + DateTime.UtcNow.Ticks % 10000000;
                var id = Guid.NewGuid().ToString("N");
                Devices.Post(Network, Event(id, "EARLY", "INCOMING", caller));
                App.Until(() => phone.Calls.FirstOrDefault(c => c.CallerContact?.Tel == caller)?.CallState == CallState.Ringing);
                Devices.Post(Network, Event(id, "TERMINATED"));
                App.Until(() => phone.Calls.Length == 0);

                var history = ((ICallHistoryFeature)telepo.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == dest && h.IsAnswered);
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.Tel == caller && !h.IsAnswered);
                Assert.Contains(history, h => h.CallerContact.Tel == "+46701234567" && h.CallerContact.DisplayName == "Dan Dale" && h.Duration == TimeSpan.FromSeconds(65));
            }
            finally
            {
                Devices.Unload(_app, telepo);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndLeavesTheDeviceFailed()
        {
            var telepo = Load("wrong");
            try
            {
                App.Until(() => telepo.TelephonyFeature().HookState == HookState.Failed);
                Assert.False(telepo.IsReady);
            }
            finally
            {
                Devices.Unload(_app, telepo);
            }
        }
    }
}
