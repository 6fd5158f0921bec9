using System;
using System.Linq;
using Device.Caltetix;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.OAuth;
using Xunit;

namespace DevicesBatch02.Tests
{
    // Device.Caltetix through stubs/ConnectSDK against stubs/StubServers/Crm/Caltetix.cs. The OAuth sign-in is the token that
    // the device keeps in the preferences for its client id: the test puts the signed-in user's token there.
    [Collection("App")]
    public class CaltetixTests
    {
        private const string Events = "https://api.caltetix.example/voice/v2/calls/events";
        private readonly App _app;

        public CaltetixTests(App app)
        {
            _app = app;
        }

        // Signs in, reads the profile and devices as the profile provider does, and loads the device with them.
        private IDevice Load(string clientId, string token, string userId = null, Action<IDevice> beforeLoad = null)
        {
            OAuthFlow.SaveAcessTokenToPreferences(new AccessToken(token, "rt", TimeSpan.FromHours(1)), SimpleAuthorizationTokenProvider.GetPrefTag(clientId));
            var provider = new CaltetixProvider();
            var creds = new LoginCredentials { ClientId = clientId, ClientSecret = "secret" };
            var user = provider.GetUserProfile(creds).Result;
            var profile = provider.GetDeviceProfiles(creds).Result.Single();
            return Devices.Load(_app, DeviceType.Caltetix, new DeviceLoadInfo
            {
                Id = "caltetix-" + clientId, UserId = userId ?? user.UserId, ExternalTel = user.ExternalTel, CustomData = profile.CustomData,
                DialingEndpoints = profile.DialingEndpoints
            }, beforeLoad);
        }

        private static string Event(string type, string callId, string direction, string tel, string name) =>
            "{\"userId\":\"u-alice\",\"eventType\":\"" + type + "\",\"callId\":\"" + callId + "\",\"callDirection\":\"" + direction
            + "\",\"caller\":{\"phoneNumber\":\"" + tel + "\",\"displayName\":\"" + name + "\"}}";

        [Fact]
        public void SignsInListsPeersAndMakesTransfersMergesAndHangsUpCalls()
        {
            var dev = Load("client-alice", "tok-alice");
            try
            {
                App.Until(() => dev.IsReady);
                var tel = dev.TelephonyFeature();
                Assert.Equal(new[] { "Desk phone", "Softphone" }, tel.DialingEndpoints.Select(e => e.Name).ToArray());

                // The directory without the entry that has no extension.
                var peers = dev.PeerFeature().FetchPeers().Result;
                Assert.Equal(new[] { "Alice Adams", "Bob Brown" }, peers.Select(p => p.Contact.DisplayName).ToArray());
                Assert.Equal("202", peers.Single(p => p.Id == "u-bob").Contact.Tel);

                // Click to call from the desk phone: dialing, then the phone's events.
                var c1 = tel.MakeCall("202", tel.DialingEndpoints[0]).Result;
                Assert.Equal(CallState.Dialing, c1.CallState);
                App.Until(() => Devices.CallTo(dev, "202")?.CallState == CallState.Ringback);
                Devices.Post(Events, Event("callEstablished", c1.HostId, "outgoing", "202", "Bob Brown"));
                App.Until(() => c1.CallState == CallState.Connected);
                Assert.Equal("Alice Adams", c1.CallerContact.DisplayName);
                Devices.Post(Events, Event("callHeld", c1.HostId, "outgoing", "202", "Bob Brown"));
                App.Until(() => c1.CallState == CallState.Held);

                // A second call while the first is held, then the two are merged: both end for the user.
                var c2 = tel.MakeCall("+442071000003", tel.DialingEndpoints[1]).Result;
                App.Until(() => c2.CallState == CallState.Ringback);
                Devices.Post(Events, Event("callEstablished", c2.HostId, "outgoing", "+442071000003", ""));
                App.Until(() => c2.CallState == CallState.Connected);
                tel.TransferComplete(c1, c2).Wait();
                App.Until(() => tel.Calls.Length == 0);

                // An incoming call, answered at the phone and transferred blind; another one hung up.
                Devices.Post(Events, Event("ringing", "in1", "incoming", "+447700900123", "Dan Dee"));
                App.Until(() => Devices.CallTo(dev, "+447700900123")?.CallState == CallState.Ringing);
                Assert.Equal(CallDirection.Incoming, Devices.CallTo(dev, "+447700900123").Direction);
                Assert.Equal("Alice Adams", Devices.CallTo(dev, "+447700900123").CalledContact.DisplayName);
                Devices.Post(Events, Event("callEstablished", "in1", "incoming", "+447700900123", "Dan Dee"));
                App.Until(() => Devices.CallTo(dev, "+447700900123")?.CallState == CallState.Connected);
                tel.TransferBlind(Devices.CallTo(dev, "+447700900123"), "202", null).Wait();
                App.Until(() => tel.Calls.Length == 0);

                Devices.Post(Events, Event("ringing", "in2", "incoming", "+447700900456", "Eve Eton"));
                App.Until(() => Devices.CallTo(dev, "+447700900456") != null);
                tel.Hangup(Devices.CallTo(dev, "+447700900456")).Wait();
                App.Until(() => tel.Calls.Length == 0);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }

        [Fact]
        public void AccountOfAnotherUserIsRefused()
        {
            Exception error = null;
            var dev = Load("client-wrong", "tok-alice", "u-bob", d => d.KeepAlive += (s, e) => error = error ?? e.Error);
            try
            {
                App.Until(() => error != null);
                Assert.Contains("Wrong user", error.Message);
                Assert.False(dev.IsReady);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
