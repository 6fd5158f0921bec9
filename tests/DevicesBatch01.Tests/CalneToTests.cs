using System;
using System.Linq;
using Device.CalneTo.Client;
using Device.CalneTo.Client.Exceptions;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.SocketIo;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.CalneTo against stubs/StubServers/Crm/CalneTo.cs (REST /api/1 and the socket.io channel on the configured server).
    [Collection("App")]
    public class CalneToTests
    {
        private const string Server = "calneto.acme.example";
        private const string Network = "https://calneto.acme.example/network/calls";
        private readonly App _app;

        public CalneToTests(App app)
        {
            _app = app;
            // As TalraDex's Program sets it up.
            if (SocketIoFactory.Default == null)
                SocketIoFactory.Default = new PreferencesSocketIoFactory(new DefaultSocketIoFactory());
        }

        // The device profile CalneToProvider builds: the API key as password, the user's registered phones as endpoints.
        private IDevice Load(string apiKey) => Devices.Load(_app, DeviceType.CalneTo, new DeviceLoadInfo
        {
            Id = "calneto-" + Guid.NewGuid().ToString("N"), Host = Server, Password = apiKey,
            DialingEndpoints = new[] { new DialingEndpointInfo("p-alice-desk", "p-alice-desk", "Alice desk", DeviceClass.PhysicalDevice) }
        });

        [Fact]
        public void SignsIn_ListsPeers_MakesAnswersTransfersCalls_ListsCallHistory()
        {
            var calneTo = Load("key-alice");
            try
            {
                App.Until(() => calneTo.IsReady);
                Assert.Equal("301", calneTo.OwnerContactInt.Tel);
                Assert.Equal("+442071003301", calneTo.OwnerContactExt.Tel);

                // Peers: the active colleagues of the address book.
                var peers = calneTo.PeerFeature().FetchPeers().Result;
                Assert.Equal(new[] { "Alice Adams", "Bob Brown" }, peers.Select(p => p.Contact.DisplayName).ToArray());
                Assert.Equal("302@sip.calneto.example", peers[1].Id);

                // Make call from the desk phone; the far end answers; the user hangs up.
                var phone = calneTo.TelephonyFeature();
                var desk = phone.DialingEndpoints.Single();
                var dest = "+4420" + DateTime.UtcNow.Ticks % 100000000;
                Assert.Null(phone.MakeCall(dest, desk).Result);
                App.Until(() => Devices.CallTo(calneTo, dest)?.CallState == CallState.Dialing);
                var call = Devices.CallTo(calneTo, dest);
                Assert.Equal(CallDirection.Outgoing, call.Direction);
                Devices.Post(Network, "{\"call_id\":\"" + call.HostId + "\",\"state\":\"active\"}");
                App.Until(() => call.CallState == CallState.Connected);
                call.Hangup().Wait();
                App.Until(() => phone.Calls.Length == 0);

                // An incoming call is answered on the desk phone, then transferred blind to a colleague.
                var caller = "+4477" + DateTime.UtcNow.Ticks % 100000000;
                Devices.Post(Network, "{\"user_id\":\"cu-alice\",\"number\":\"" + caller + "\",\"name\":\"Eve Evans\"}");
                App.Until(() => Devices.CallTo(calneTo, caller)?.CallState == CallState.Ringing);
                var incoming = Devices.CallTo(calneTo, caller);
                Assert.Equal("Eve Evans", incoming.CallerContact.DisplayName);
                incoming.Answer(desk).Wait();
                App.Until(() => incoming.CallState == CallState.Connected);
                incoming.TransferBlind("302").Wait();
                App.Until(() => phone.Calls.Length == 0);

                var history = ((ICallHistoryFeature)calneTo.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.Direction == CallDirection.Outgoing && h.CalledContact.Tel == dest && h.IsAnswered);
                Assert.Contains(history, h => h.Direction == CallDirection.Incoming && h.CallerContact.Tel == caller && h.IsAnswered);
                Assert.Contains(history, h => h.CallerContact.Tel == "+442071230000" && h.Duration == TimeSpan.FromSeconds(65));
            }
            finally
            {
                Devices.Unload(_app, calneTo);
            }
        }

        // The profiles a sign-in fetched are not handed out again for the same user and server on another API key.
        [Fact]
        public void AWrongApiKeyAfterASignInIsRefused()
        {
            LoginCredentials Creds(string apiKey) => new LoginCredentials { Username = "alice", Password = apiKey, Server = Server };
            Devices.Brand("ProviderProfileStringArray", "CalneToProvider");
            try
            {
                Assert.NotEmpty(_app.Session.ProviderHub.GetDeviceProfilesMerged(Creds("key-alice")).Result);
                var refused = Assert.Throws<AggregateException>(() => _app.Session.ProviderHub.GetDeviceProfilesMerged(Creds("wrong-key")).Result);
                Assert.IsType<AuthoritiveFailureException>(refused.InnerException);
            }
            finally
            {
                Devices.Brand("ProviderProfileStringArray", IXRIRIX.Domain.Sample.SampleProvider.ProviderId);
            }
        }

        [Fact]
        public void WrongApiKeyIsRefusedWithTheServersMessage_AndLeavesTheDeviceFailed()
        {
            var refused = Assert.IsType<CalneToClientException>(Assert.Throws<AggregateException>(() => RestClient.Create("wrong-key", Server).Result).InnerException);
            Assert.Equal("server.session.auth_failed", refused.Error.Code);
            Assert.Equal("Invalid API key", refused.Message);

            var calneTo = Load("wrong-key");
            try
            {
                App.Until(() => calneTo.TelephonyFeature().HookState == HookState.Failed);
                Assert.False(calneTo.IsReady);
            }
            finally
            {
                Devices.Unload(_app, calneTo);
            }
        }
    }
}
