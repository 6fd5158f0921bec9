using System;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch02.Tests
{
    // Device.VeldeDor against stubs/StubServers/Crm/VeldeDor.cs (REST JSON API and call control websocket at the server the
    // device is set to). POST /calls on the stand-in moves a call on as the network would.
    [Collection("App")]
    public class VeldeDorTests
    {
        private const string Calls = "https://veldedor.example/calls";
        private readonly App _app;

        public VeldeDorTests(App app)
        {
            _app = app;
        }

        private IDevice Load(string login, string password, Action<IDevice> beforeLoad = null) =>
            Devices.Load(_app, DeviceType.VeldeDor, new DeviceLoadInfo { Id = "veldedor-" + Guid.NewGuid().ToString("N"), Host = "veldedor.example", Username = login, Password = password },
                beforeLoad);

        private static void Network(string id, string type, string state, string caller = "", string callee = "") =>
            Devices.Post(Calls, "{\"i_account\":\"101\",\"id\":\"" + id + "\",\"type\":\"" + type + "\",\"state\":\"" + state + "\",\"caller\":{\"id\":\"" + caller
                + "\",\"display_id\":\"Dan Dee\"},\"callee\":{\"id\":\"" + callee + "\"}}");

        // An incoming call from the number, answered.
        private static Call Incoming(IDevice dev, string tel)
        {
            var id = Guid.NewGuid().ToString("N");
            Network(id, "incoming", "ringing", tel, "2001");
            App.Until(() => Devices.CallTo(dev, tel)?.CallState == CallState.Ringing);
            var call = Devices.CallTo(dev, tel);
            Assert.Equal(CallDirection.Incoming, call.Direction);
            return call;
        }

        [Fact]
        public void SignsInListsPeersAndPlacesAnswersJoinsTransfersAndHangsUpCalls()
        {
            var dev = Load("alice", "alice-pw");
            try
            {
                App.Until(() => dev.IsReady);
                Assert.Equal("Alice Adams", dev.OwnerContactExt.DisplayName);

                var peers = dev.PeerFeature().FetchPeers().Result;
                Assert.Equal(new[] { "Bob Brown", "Carol Clark" }, peers.Select(p => p.Contact.DisplayName).ToArray());
                Assert.Equal("2002@veldedor.example", peers[0].Id);

                // Click to dial: the platform rings back, then the network connects the call.
                var tel = dev.TelephonyFeature();
                var c1 = tel.MakeCall("202").Result;
                Assert.Equal(CallState.Dialing, c1.CallState);
                App.Until(() => c1.CallState == CallState.Ringback);
                Network(c1.HostId, "outgoing", "connected");
                App.Until(() => c1.CallState == CallState.Connected);

                // Held at the phone (the platform's call control has no hold); an incoming call answered, then joined with
                // the held one: both leave the user.
                Network(c1.HostId, "outgoing", "held");
                App.Until(() => c1.CallState == CallState.Held);
                var c2 = Incoming(dev, "+447700900123");
                tel.Answer(c2, null).Wait();
                App.Until(() => c2.CallState == CallState.Connected);
                tel.TransferComplete(c1, c2).Wait();
                App.Until(() => tel.Calls.Length == 0);

                // One answered and transferred blind, one hung up while ringing.
                var c3 = Incoming(dev, "+447700900456");
                tel.Answer(c3, null).Wait();
                App.Until(() => c3.CallState == CallState.Connected);
                tel.TransferBlind(c3, "203", null).Wait();
                App.Until(() => tel.Calls.Length == 0);
                tel.Hangup(Incoming(dev, "+447700900789")).Wait();
                App.Until(() => tel.Calls.Length == 0);

                // The call history holds the calls just made (answered or not) and the earlier ones.
                var history = ((ICallHistoryFeature)dev.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.CalledContact.Tel == "202" && h.IsAnswered && h.Direction == CallDirection.Outgoing);
                Assert.Contains(history, h => h.CallerContact.Tel == "+447700900789" && !h.IsAnswered && h.Direction == CallDirection.Incoming);
                Assert.Contains(history, h => h.Id == "9001");
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Exception error = null;
            var dev = Load("alice", "not-her-password", d => d.KeepAlive += (s, e) => error = error ?? e.Error);
            try
            {
                App.Until(() => error != null);
                Assert.Contains("Invalid account login or password", error.Message);
                Assert.False(dev.IsReady);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
