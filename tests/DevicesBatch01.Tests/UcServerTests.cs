using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.UcServer against stubs/StubServers/Crm/UcServer.cs (XML packets over TCP 21050 on the configured server).
    [Collection("App")]
    public class UcServerTests
    {
        private const string Network = "https://ucserver.acme.example/network/calls";
        private readonly App _app;

        public UcServerTests(App app)
        {
            _app = app;
        }

        // The primary device profile as UcServerProvider builds it.
        private IDevice Load(string password) => Devices.Load(_app, DeviceType.UcServer, new DeviceLoadInfo
        {
            Id = "primary", Host = "ucserver.acme.example", Username = "alice", Password = password, Extension = "201",
            CustomData = new Dictionary<string, string> { { "UcServerLicense", "UCC" } }
        });

        private static void PostToNetwork(string json) => Devices.Post(Network, json);

        [Fact]
        public void LogsIn_ListsPeers_MakesHoldsTransfersAndAnswersCalls_ListsCallHistory()
        {
            var uc = Load("secret");
            try
            {
                App.Until(() => uc.IsReady);
                Assert.Equal(HookState.OnHook, uc.TelephonyFeature().HookState);
                Assert.Equal("201", uc.OwnerContactInt.Tel);
                Assert.Equal("Alice Adams", uc.OwnerContactInt.DisplayName);
                Assert.Equal("+442071005201", uc.OwnerContactExt.Tel);

                // Peers: users by their current phone, devices that are no user's phone; hidden ones left out.
                var peers = uc.PeerFeature().FetchPeers().Result;
                Assert.Equal(new[] { "Alice Adams", "Bob Brown", "Reception" }, peers.Select(p => p.Contact.DisplayName).OrderBy(n => n).ToArray());
                Assert.Equal("Bob desk", uc.PeerFeature().FetchPeerById("D202").Result.Contact.DisplayName);

                // Make call, the far end answers; hold, resume, digits; consult a colleague and complete the transfer.
                var phone = uc.TelephonyFeature();
                var dest = "+4420" + DateTime.UtcNow.Ticks % 100000000;
                var call = phone.MakeCall(dest).Result;
                App.Until(() => call.CallState == CallState.Ringback);
                PostToNetwork("{\"id\":\"" + call.HostId + "\",\"state\":\"CONNECTED\"}");
                App.Until(() => call.CallState == CallState.Connected);
                call.Hold().Wait();
                App.Until(() => call.CallState == CallState.Held);
                call.Unhold().Wait();
                App.Until(() => call.CallState == CallState.Connected);
                call.SendDigits("12#").Wait();
                var consult = call.TransferConsult("202").Result;
                App.Until(() => consult?.CallState == CallState.Ringback);
                Assert.Equal(CallState.HeldXfer, call.CallState);
                PostToNetwork("{\"id\":\"" + consult.HostId + "\",\"state\":\"CONNECTED\"}");
                App.Until(() => consult.CallState == CallState.Connected);
                call.TransferComplete(consult).Wait();
                App.Until(() => phone.Calls.Length == 0);

                // An incoming call is answered and hung up.
                var caller = "+4477" + DateTime.UtcNow.Ticks % 100000000;
                PostToNetwork("{\"extension\":\"201\",\"from\":\"" + caller + "\",\"name\":\"Eve Evans\"}");
                App.Until(() => Devices.CallTo(uc, caller)?.CallState == CallState.Ringing);
                var incoming = Devices.CallTo(uc, caller);
                Assert.Equal(CallDirection.Incoming, incoming.Direction);
                incoming.Answer().Wait();
                App.Until(() => incoming.CallState == CallState.Connected);
                incoming.Hangup().Wait();
                App.Until(() => phone.Calls.Length == 0);

                var history = ((ICallHistoryFeature)uc.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == dest && h.IsAnswered);
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.Tel == caller && h.IsAnswered);
                Assert.Contains(history, h => h.CallerContact.DisplayName == "Dan Dale" && h.Duration == TimeSpan.FromSeconds(65));
            }
            finally
            {
                Devices.Unload(_app, uc);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndLeavesTheDeviceFailed()
        {
            var uc = Load("wrong");
            try
            {
                App.Until(() => uc.TelephonyFeature().HookState == HookState.Failed);
                Assert.False(uc.IsReady);
            }
            finally
            {
                Devices.Unload(_app, uc);
            }
        }
    }
}
