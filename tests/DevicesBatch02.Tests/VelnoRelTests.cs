using System;
using System.Linq;
using Device.VelnoRel;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.SocketIo;
using Xunit;

namespace DevicesBatch02.Tests
{
    // Device.VelnoRel against stubs/StubServers/Crm/VelnoRel.cs (ns-api and its socket.io call events at the login server):
    // the login and device profiles through VelnoRelProvider, then the web portal device loaded from its profile.
    // POST /network/calls on the stand-in rings the user or lets the far end answer or hang up.
    [Collection("App")]
    public class VelnoRelTests
    {
        private const string Server = "https://velnorel.example/";
        private const string Network = "https://velnorel.example/network/calls";
        private readonly App _app;

        public VelnoRelTests(App app)
        {
            _app = app;
            // As TalraDex's Program sets it up.
            if (SocketIoFactory.Default == null)
                SocketIoFactory.Default = new PreferencesSocketIoFactory(new DefaultSocketIoFactory());
            Devices.Brand("OAuthClientIdString", "talradex");
            Devices.Brand("OAuthClientSecretString", "talradex-secret");
            Devices.Brand("BehaviorUseDialingEndpoints", "true");
            Devices.Brand("VelnoRelSoftphoneCanCreateBoolean", "true");
        }

        private static LoginCredentials Login(string user, string password) => new LoginCredentials { Server = Server, Username = user, Password = password };

        private static Call Incoming(IDevice dev, string tel)
        {
            Devices.Post(Network, "{\"to\":\"1001\",\"from\":\"" + tel + "\",\"name\":\"Dan Dee\"}");
            App.Until(() => Devices.CallTo(dev, tel)?.CallState == CallState.Ringing);
            return Devices.CallTo(dev, tel);
        }

        private static void FarEnd(Call call, string action) =>
            Devices.Post(Network, "{\"callid\":\"" + call.HostId + "\",\"action\":\"" + action + "\"}");

        [Fact]
        public void SignsInLoadsItsProfileAndPlacesAnswersHoldsTransfersAndListsCalls()
        {
            var provider = new VelnoRelProvider();
            var creds = Login("alice@acme", "alice-pw");
            var user = provider.GetUserProfile(creds).Result;
            Assert.Equal("Alice Adams", user.Name);
            Assert.Equal("portal.velnorel.example", user.VelnoRelPortalFqdn);

            // The web portal profile (with the web phone as dialing endpoint) and the SIP softphone on the NDP server.
            var profiles = provider.GetDeviceProfiles(creds).Result;
            var web = profiles.Single(p => p.DeviceType == DeviceType.VelnoRel);
            Assert.Equal(new[] { "sip:1001wp@acme" }, web.DialingEndpoints.Select(e => e.Id).ToArray());
            var softphone = profiles.Single(p => p.DeviceType == DeviceType.Sip);
            Assert.Equal(("sip-east.velnorel.example", 5070, "1001sp"), (softphone.Server, softphone.Port.Value, softphone.Username));

            // Loaded as DeviceHubManager does from the profile.
            var dev = Devices.Load(_app, DeviceType.VelnoRel, new DeviceLoadInfo
            {
                Id = "velnorel-" + Guid.NewGuid().ToString("N"), Host = web.Server, Username = web.Username, Password = web.Password, Domain = web.Domain,
                Extension = web.Extension, AccessToken = web.AccessToken, DialingEndpoints = web.DialingEndpoints, PlatformVersion = web.PlatformVersion
            });
            try
            {
                App.Until(() => dev.IsReady);
                Assert.Equal("1001", dev.OwnerContactInt.Tel);
                var tel = dev.TelephonyFeature();

                // Click to dial from the web phone; the far end answers; held and resumed; the user hangs up.
                var dest = "+4477009" + DateTime.UtcNow.Ticks % 100000;
                var c1 = tel.MakeCall(dest, tel.DialingEndpoints.Single()).Result;
                Assert.Equal(CallState.Dialing, c1.CallState);
                App.Until(() => c1.CallState == CallState.Ringback);
                FarEnd(c1, "answer");
                App.Until(() => c1.CallState == CallState.Connected);
                tel.Hold(c1).Wait();
                App.Until(() => c1.CallState == CallState.Held);
                tel.Unhold(c1).Wait();
                App.Until(() => c1.CallState == CallState.Connected);
                tel.Hangup(c1).Wait();
                App.Until(() => tel.Calls.All(c => c.HostId != c1.HostId));

                // An incoming call answered and put through to a colleague.
                var c2 = Incoming(dev, "+447700900123");
                Assert.Equal(CallDirection.Incoming, c2.Direction);
                tel.Answer(c2, null).Wait();
                App.Until(() => c2.CallState == CallState.Connected);
                tel.TransferBlind(c2, "1002", null).Wait();
                App.Until(() => tel.Calls.Length == 0);

                // An incoming call answered, a consult call to another number, then the two joined (attended transfer).
                var c3 = Incoming(dev, "+447700900456");
                tel.Answer(c3, null).Wait();
                App.Until(() => c3.CallState == CallState.Connected);
                var c4 = tel.MakeCall("+447700900789").Result;
                App.Until(() => c3.CallState == CallState.HeldXfer && c4.CallState == CallState.Ringback);
                FarEnd(c4, "answer");
                App.Until(() => c4.CallState == CallState.Connected);
                tel.TransferComplete(c3, c4).Wait();
                App.Until(() => tel.Calls.Length == 0);

                // The call history (cdr2) holds the calls just made, answered or not.
                var history = ((ICallHistoryFeature)dev.GetFeature(FeatureType.CallHistory)).FetchCallHistory().Result;
                Assert.Contains(history, h => h.CalledContact.Tel == dest && h.IsAnswered && h.Direction == CallDirection.Outgoing);
                Assert.Contains(history, h => h.CallerContact.Tel == "+447700900123" && h.IsAnswered && h.Direction == CallDirection.Incoming);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var error = Assert.Throws<AggregateException>(() => new VelnoRelProvider().GetUserProfile(Login("carol@acme", "not-her-password")).Result);
            var refused = Assert.IsType<AuthoritiveFailureException>(error.InnerException);
            Assert.Equal("Username or password is invalid. Please try again.", refused.Message);
        }
    }
}
