using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Device.ProfileSettings;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.Xsi's XSI-HTTP against stubs/StubServers/Crm/Xsi.cs (a BroadWorks XSI server on xsi.broadworks.example): users alice,
    // bob and carol of one group; /network stands for calls from and answers by the far end.
    [Collection("App")]
    public class XsiTests
    {
        private const string Server = "http://xsi.broadworks.example";
        private readonly App _app;

        public XsiTests(App app)
        {
            _app = app;
            Devices.Brand("XsiUserAgentString", "TalraDex");
        }

        private IDevice Load(string user, string password, Action<IDevice> beforeLoad = null) =>
            Devices.Load(_app, DeviceType.XsiHttp, new DeviceLoadInfo
            {
                Id = "xsi-" + user + "-" + Guid.NewGuid().ToString("N"), Host = Server + "/com.broadsoft.xsi-actions",
                Username = user + "@xsi.example", Password = password
            }, beforeLoad);

        private static string Network(string path, string json = null)
        {
            using (var http = new HttpClient())
            {
                var res = json == null ? http.GetAsync(Server + path).Result
                    : http.PostAsync(Server + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                return res.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }
        }

        // Ends a user's call as that user's own phone would.
        private static void HangUpAs(string user, string password, string callId)
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + "@xsi.example:" + password)));
                http.DeleteAsync($"{Server}/com.broadsoft.xsi-actions/v2.0/user/{user}@xsi.example/calls/{callId}").Wait();
            }
        }

        private static string CallIdOf(string user, string remote) =>
            Newtonsoft.Json.Linq.JArray.Parse(Network("/network/calls")).First(c => (string)c["user"] == user + "@xsi.example" && (string)c["remote"] == remote).Value<string>("callId");

        // Ready, and its own calls subscribed to (which the device does right after it is ready).
        private static void UntilConnected(IDevice device, string user)
        {
            App.Until(() => device.IsReady);
            App.Until(() => Network("/network/subscriptions").Contains("\"" + user + "@xsi.example\""));
        }

        [Fact]
        public void SignsInAndMakesAnswersHoldsTransfersAndHangsUpCalls()
        {
            var alice = Load("alice", "alice-pw");
            try
            {
                UntilConnected(alice, "alice");
                Assert.Equal("3101", alice.OwnerContactInt.Tel);
                Assert.Equal("Alice Adams", alice.OwnerContactInt.DisplayName);
                Assert.Equal("+442071003101", alice.OwnerContactExt.Tel);
                var phone = alice.TelephonyFeature();

                // Make call: the far end rings, then answers; hold, resume, digits, hang up.
                var dest = "+44" + DateTime.UtcNow.Ticks % 100000000;
                var call = phone.MakeCall(dest).Result;
                Assert.Equal(dest, call.RemoteParty.Tel);
                App.Until(() => call.CallState == CallState.Ringback);
                Network("/network/answer", "{\"callId\":\"" + call.HostId + "\"}");
                App.Until(() => call.CallState == CallState.Connected);
                call.Hold().Wait();
                App.Until(() => call.CallState == CallState.Held);
                call.Unhold().Wait();
                App.Until(() => call.CallState == CallState.Connected);
                call.SendDigits("42#").Wait();
                Assert.Contains("\"digits\":\"42#\"", Network("/network/calls"));
                call.Hangup().Wait();
                App.Until(() => Devices.CallTo(alice, dest) == null);

                // An incoming call rings, is answered and handed on to Bob's extension.
                var caller = "+49" + DateTime.UtcNow.Ticks % 100000000;
                Network("/network/calls", "{\"to\":\"alice@xsi.example\",\"from\":\"" + caller + "\"}");
                App.Until(() => Devices.CallTo(alice, caller)?.CallState == CallState.Ringing);
                var incoming = Devices.CallTo(alice, caller);
                Assert.Equal(CallDirection.Incoming, incoming.Direction);
                incoming.Answer().Wait();
                App.Until(() => incoming.CallState == CallState.Connected);
                phone.TransferBlind(incoming, "3102", null).Wait();
                App.Until(() => Devices.CallTo(alice, caller) == null);
                HangUpAs("bob", "bob-pw", CallIdOf("bob", caller));
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void ListsTheDirectoryAndFollowsAMonitoredPeersCalls()
        {
            var alice = Load("alice", "alice-pw");
            try
            {
                UntilConnected(alice, "alice");
                var peers = alice.PeerFeature().FetchPeers().Result;
                Assert.Contains(peers, p => p.Id == "bob@xsi.example" && p.Contact.DisplayName == "Bob Brown" && p.Contact.Tel == "3102");
                Assert.Contains(peers, p => p.Id == "carol@xsi.example");
                Assert.DoesNotContain(peers, p => p.Id == "alice@xsi.example");
                Assert.Equal("carol@xsi.example", alice.PeerFeature().FetchPeerById("carol@xsi.example").Result.Id);

                // Carol goes on the busy lamp field; a call reaching her rings on her monitored peer.
                var carol = peers.Single(p => p.Id == "carol@xsi.example");
                alice.PeerFeature().Monitor(carol).Wait();
                var monitored = alice.PeerFeature().GetMonitoredPeerById(carol.Id);
                var caller = "+33" + DateTime.UtcNow.Ticks % 100000000;
                Network("/network/calls", "{\"to\":\"carol@xsi.example\",\"from\":\"" + caller + "\"}");
                App.Until(() => monitored.Info.GetAs<HookState>("HookState", out var hs) && hs == HookState.Ringing);
                HangUpAs("carol", "carol-pw", CallIdOf("carol", caller));
                App.Until(() => monitored.Info.GetAs<HookState>("HookState", out var hs) && hs != HookState.Ringing);
                alice.PeerFeature().Unmonitor(carol).Wait();
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void ReadsCallHistoryAndChangesDoNotDisturb()
        {
            var alice = Load("alice", "alice-pw");
            try
            {
                App.Until(() => alice.IsReady);
                var history = ((ICallHistoryFeature)alice.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.IsAnswered && h.CallerContact.Tel == "+4930123456");
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == "+4930654321");
                Assert.Contains(history, h => !h.IsAnswered && h.CallerContact.Tel == "+4930777777");

                var settings = (IProfileSettingsFeature)alice.GetFeature(FeatureType.ProfileSettings);
                settings.UpdateSetting(new DoNotDisturbProfileSetting { Enabled = true, RingSplash = true }).Wait();
                var dnd = (DoNotDisturbProfileSetting)settings.FetchSetting(typeof(DoNotDisturbProfileSetting)).Result;
                Assert.True(dnd.Enabled);
                Assert.True(dnd.RingSplash);
                settings.UpdateSetting(new DoNotDisturbProfileSetting { Enabled = false }).Wait();
                Assert.False(((DoNotDisturbProfileSetting)settings.FetchSetting(typeof(DoNotDisturbProfileSetting)).Result).Enabled);
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndForgotten()
        {
            var dev = Load("carol", "not-her-password");
            try
            {
                // The device stops trying and forgets the password the server refused.
                App.Until(() => dev.LoadInfo.Password == null);
                Assert.False(dev.IsReady);
                Assert.Equal(HookState.Failed, dev.TelephonyFeature().HookState);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
