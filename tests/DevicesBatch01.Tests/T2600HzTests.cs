using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Device.T2600Hz;
using Device.T2600Hz.Client;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.T2600Hz against stubs/StubServers/Crm/T2600Hz.cs (Kazoo Crossbar API and Blackhole websocket on the configured server).
    [Collection("App")]
    public class T2600HzTests
    {
        private const string Server = "https://kazoo.acme.example/";
        private const string Network = "https://kazoo.acme.example/network/calls";
        private readonly App _app;

        public T2600HzTests(App app)
        {
            _app = app;
            Devices.Brand("WebsocketServerString", "wss://kazoo.acme.example/blackhole");
        }

        // Signs in as T2600HzProvider does (user_auth), then loads the device with the shared-line profile it builds.
        private IDevice Load(string token, string ownerId) => Devices.Load(_app, DeviceType.T2600Hz, new DeviceLoadInfo
        {
            Id = "kazoo-" + Guid.NewGuid().ToString("N"), Host = Server, Domain = "acc-acme", Username = ownerId, AccessToken = AccessToken.Permanent(token),
            InternalTel = "201", ExternalTel = "+442071000201", OwnerName = "Alice Adams",
            CustomData = new Dictionary<string, string> { { "SipDomain", "acme.sip.example" } },
            DialingEndpoints = new[] { new DialingEndpointInfo("d-alice-desk", "user_alice_desk", "Alice desk phone", DeviceClass.ForwardingProfile, true) }
        });

        private static string Channel(Call call) => ((T2600HzCall)call).ConnectionIds.Values.First();

        [Fact]
        public void SignsIn_ListsPeers_MakesAndHangsUpCalls_FollowsIncomingCalls_ListsCdrs()
        {
            var auth = new T2600HzClient(null, null, Server).Authenticate("acme", "alice", "secret").Result;
            Assert.Equal("acc-acme", auth.Data.AccountId);
            var kazoo = Load(auth.AuthToken, auth.Data.OwnerId);
            try
            {
                App.Until(() => kazoo.IsReady);
                var peers = kazoo.PeerFeature();
                Assert.Equal(new[] { "Alice Adams", "Bob Brown", "Carol Clark" }, peers.FetchPeers().Result.Select(p => p.Contact.DisplayName).ToArray());
                Assert.Equal("Bob Brown", peers.FetchPeerById("202@acme.sip.example").Result.Contact.DisplayName);

                // Make call (quickcall from the desk phone), the far end answers, the user hangs up.
                var phone = kazoo.TelephonyFeature();
                var dest = "+4420" + DateTime.UtcNow.Ticks % 100000000;
                Assert.Null(phone.MakeCall(dest, phone.DialingEndpoints.Single()).Result);
                App.Until(() => Devices.CallTo(kazoo, dest)?.CallState == CallState.Dialing);
                var call = Devices.CallTo(kazoo, dest);
                Assert.Equal("201", call.CallerContact.Tel);
                Devices.Post(Network, "{\"call_id\":\"" + Channel(call) + "\",\"event\":\"CHANNEL_ANSWER\"}");
                App.Until(() => call.CallState == CallState.Connected);
                call.Hangup().Wait();
                App.Until(() => phone.Calls.Length == 0);

                // An incoming call rings; the caller gives up.
                var caller = "+4477" + DateTime.UtcNow.Ticks % 100000000;
                Devices.Post(Network, "{\"owner_id\":\"u-alice\",\"caller_id_number\":\"" + caller + "\",\"caller_id_name\":\"Eve Evans\"}");
                App.Until(() => Devices.CallTo(kazoo, caller)?.CallState == CallState.Ringing);
                var incoming = Devices.CallTo(kazoo, caller);
                Assert.Equal(CallDirection.Incoming, incoming.Direction);
                Assert.Equal("Eve Evans", incoming.CallerContact.DisplayName);
                Devices.Post(Network, "{\"call_id\":\"" + Channel(incoming) + "\",\"event\":\"CHANNEL_DESTROY\"}");
                App.Until(() => phone.Calls.Length == 0);

                var history = ((ICallHistoryFeature)kazoo.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == dest && h.IsAnswered);
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.Tel == caller && !h.IsAnswered);
                Assert.Contains(history, h => h.CallerContact.DisplayName == "Dan Dale" && h.Duration == TimeSpan.FromSeconds(65));
            }
            finally
            {
                Devices.Unload(_app, kazoo);
            }
        }

        // A connected call offers what the platform's call control does (hangup, blind transfer); the transfer moves its channel.
        [Fact]
        public void ConnectedCallOffersHangupAndTransfer_TransferMovesTheChannel()
        {
            var auth = new T2600HzClient(null, null, Server).Authenticate("acme", "alice", "secret").Result;
            var kazoo = Load(auth.AuthToken, auth.Data.OwnerId);
            try
            {
                App.Until(() => kazoo.IsReady);
                var phone = kazoo.TelephonyFeature();
                var dest = "+4420" + DateTime.UtcNow.Ticks % 100000000;
                phone.MakeCall(dest, phone.DialingEndpoints.Single()).Wait();
                App.Until(() => Devices.CallTo(kazoo, dest)?.CallState == CallState.Dialing);
                var call = Devices.CallTo(kazoo, dest);
                Devices.Post(Network, "{\"call_id\":\"" + Channel(call) + "\",\"event\":\"CHANNEL_ANSWER\"}");
                App.Until(() => call.CallState == CallState.Connected);
                Assert.Equal(CallAction.Hangup | CallAction.TransferBlind, call.Actions & (CallAction.Hangup | CallAction.TransferBlind));

                // A later update with new state data for the call becomes its current state.
                var kazooCall = (T2600HzCall)call;
                kazooCall.Update(new CallUpdateInfo(call.HostId, CallState.Update) { Data = new T2600HzCall.StateObject { Aor = kazooCall.CurrentState.Aor, ConnectionId = "second-leg" } });
                Assert.Equal("second-leg", kazooCall.CurrentState.ConnectionId);

                call.TransferBlind("203").Wait();
                App.Until(() => phone.Calls.Length == 0);
            }
            finally
            {
                Devices.Unload(_app, kazoo);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused_AndARefusedTokenLeavesTheDeviceFailed()
        {
            var refused = Assert.IsType<HttpResponseException>(Assert.Throws<AggregateException>(() =>
                new T2600HzClient(null, null, Server).Authenticate("acme", "alice", "wrong").Result).InnerException);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Contains("invalid credentials", refused.Content);

            var kazoo = Load("not-a-token", "u-alice");
            try
            {
                App.Until(() => kazoo.TelephonyFeature().HookState == HookState.Failed);
                Assert.False(kazoo.IsReady);
            }
            finally
            {
                Devices.Unload(_app, kazoo);
            }
        }
    }
}
