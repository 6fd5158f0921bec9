using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Storage;
using Xunit;

namespace DevicesBatch02.Tests
{
    // Device.Graph (Microsoft Teams) against stubs/StubServers/Crm/Teams.cs (Graph users and presence, the recording bot's
    // call events websocket). The Teams sign-in is the MSAL token cache that the device keeps in its storage.
    [Collection("App")]
    public class TeamsTests
    {
        private const string Bot = "https://recordingbot.example/calls";
        private const string ClientId = "5e3ce6c0-2b1f-4285-8d4b-75ee78787346";
        private readonly App _app;

        public TeamsTests(App app)
        {
            _app = app;
            Devices.Brand("GraphClientIdString", ClientId);
            Devices.Brand("GraphRedirectUrlString", "http://localhost");
            Devices.Brand("GraphScopesStringArray", "User.Read");
            Devices.Brand("WebsocketServerString", "wss://recordingbot.example/events");
        }

        // An MSAL (v3) token cache holding the signed-in account with a valid access token for the Graph scopes.
        private void SignIn(string token)
        {
            const string env = "login.microsoftonline.com", tid = "t1", uid = "u1", home = uid + "." + tid, user = "alice@contoso.example";
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Func<string, string> b64 = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var idToken = b64("{\"alg\":\"none\"}") + "." + b64("{\"aud\":\"" + ClientId + "\",\"iss\":\"https://" + env + "/" + tid + "/v2.0\",\"oid\":\"" + uid
                + "\",\"tid\":\"" + tid + "\",\"preferred_username\":\"" + user + "\",\"name\":\"" + user + "\"}") + ".";
            var common = "\"home_account_id\":\"" + home + "\",\"environment\":\"" + env + "\"";
            var json = "{\"Account\":{\"a\":{" + common + ",\"realm\":\"" + tid + "\",\"local_account_id\":\"" + uid + "\",\"username\":\"" + user
                + "\",\"authority_type\":\"MSSTS\"}},"
                + "\"IdToken\":{\"i\":{" + common + ",\"credential_type\":\"IdToken\",\"client_id\":\"" + ClientId + "\",\"realm\":\"" + tid + "\",\"secret\":\"" + idToken + "\"}},"
                + "\"AccessToken\":{\"t\":{" + common + ",\"credential_type\":\"AccessToken\",\"client_id\":\"" + ClientId + "\",\"realm\":\"" + tid + "\",\"target\":\"User.Read\",\"secret\":\""
                + token + "\",\"cached_at\":\"" + now + "\",\"expires_on\":\"" + (now + 3600) + "\",\"extended_expires_on\":\"" + (now + 3600) + "\"}},"
                + "\"RefreshToken\":{\"r\":{" + common + ",\"credential_type\":\"RefreshToken\",\"client_id\":\"" + ClientId + "\",\"secret\":\"rt\"}},"
                + "\"AppMetadata\":{\"m\":{\"environment\":\"" + env + "\",\"client_id\":\"" + ClientId + "\"}}}";
            var storage = new EncryptedStorageWithFallback(_app.Scope.Resolve<IKeyValueStorageFactory>().GetCommonStorage());
            storage.SetBytes("graph.bin", Encoding.UTF8.GetBytes(json)).Wait();
        }

        private IDevice Load(string userId, string token, Action<IDevice> beforeLoad = null)
        {
            SignIn(token);
            return Devices.Load(_app, DeviceType.Teams, new DeviceLoadInfo
            {
                Id = "teams-" + token, Username = userId, ExternalTel = "+442071000001", OwnerName = "Alice Adams",
                AccessToken = new AccessToken(token, "rt", TimeSpan.FromHours(1))
            }, beforeLoad);
        }

        private static bool Has(MonitoredPeer peer, Availability availability, string note) =>
            peer.Info.GetAs<AvailabilityPair>("Availability", out var pair) && pair.Availability == availability && pair.AbsenceText == note;

        [Fact]
        public void SignsInFollowsPresenceOfPeersAndShowsTeamsCalls()
        {
            var dev = Load("u-alice", "msal-teams-alice");
            try
            {
                App.Until(() => dev.IsReady);
                var peerFeature = dev.PeerFeature();

                // My presence (in a call) and the directory's users that have a mail address.
                App.Until(() => peerFeature.FetchMyAvailability().Result.Availability == Availability.OnThePhone);
                var peers = peerFeature.FetchPeers().Result;
                Assert.Equal(new[] { "Alice Adams", "Bob Brown", "Carol Clark" }, peers.Select(p => p.Contact.DisplayName).ToArray());
                var bob = peers.Single(p => p.Id == "u-bob");
                var profile = peerFeature.FetchPeerProfile(bob).Result;
                Assert.Equal(new[] { "Bob Brown", "Engineer" }, new[] { profile.Fullname, profile.Description });

                // Monitored peers follow their Teams presence; out of office wins over away.
                peerFeature.Monitor(bob).Wait();
                peerFeature.Monitor(peers.Single(p => p.Id == "u-carol")).Wait();
                using (var http = new HttpClient())
                {
                    http.DefaultRequestHeaders.Add("Authorization", "Bearer msal-teams-bob");
                    http.PostAsync("https://graph.microsoft.com/v1.0/users/u-bob/presence/setPresence",
                        new StringContent("{\"availability\":\"Busy\",\"activity\":\"InAMeeting\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                }
                App.Until(() => Has(peerFeature.GetMonitoredPeerById("u-bob"), Availability.InAMeeting, "In a meeting"), 20000);
                App.Until(() => Has(peerFeature.GetMonitoredPeerById("u-carol"), Availability.OutOfOffice, "Out of office"), 20000);

                // Make call: handed to Teams by its deep link.
                var tel = dev.TelephonyFeature();
                Assert.Null(tel.MakeCall("+442071000002").Result);
                Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("msteams:/l/call/0/0?users=4%3A") && u.EndsWith("442071000002"));

                // A call answered in Teams comes in through the bot's events, and ends.
                Devices.Post(Bot, "{\"users\":[\"u-alice\"],\"eventName\":\"CallUpdated\",\"call\":{\"id\":\"tc1\",\"resource\":{\"state\":\"established\",\"source\":{\"endpointType\":\"default\"}},"
                    + "\"botData\":{\"user\":{\"participationMethod\":\"Callee\"},\"otherSideUser\":{\"id\":\"4:+447700900123\"}},\"participants\":[{\"phone\":{\"id\":\"+447700900123\",\"displayName\":\"Dan Dee\"}}]}}");
                App.Until(() => Devices.CallTo(dev, "+447700900123")?.CallState == CallState.Connected);
                Devices.Post(Bot, "{\"users\":[\"u-alice\"],\"eventName\":\"CallUpdated\",\"call\":{\"id\":\"tc1\",\"resource\":{\"state\":\"terminated\",\"source\":{\"endpointType\":\"default\"}},\"participants\":[]}}");
                App.Until(() => tel.Calls.Length == 0);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }

        // A call update that the device cannot process (here one that carries no participants list) is logged as an error.
        [Fact]
        public void CallUpdateThatFailsIsLogged()
        {
            var log = new IXRIRIX.Common.Logging.ListLoggerTarget();
            IXRIRIX.Common.Logging.Logger.AddTarget(log);
            var dev = Load("u-alice", "msal-teams-alice");
            try
            {
                App.Until(() => dev.IsReady);
                Devices.Post(Bot, "{\"users\":[\"u-alice\"],\"eventName\":\"CallUpdated\",\"call\":{\"id\":\"tc2\",\"resource\":{\"state\":\"established\",\"source\":{\"endpointType\":\"default\"}},"
                    + "\"botData\":{\"user\":{\"participationMethod\":\"Callee\"},\"otherSideUser\":{\"id\":\"4:+447700900124\"}}}}");
                App.Until(() => log.Entries.Any(e => e.Level == LogLevel.Error && e.MemberName == "OnCallUpdated"));
            }
            finally
            {
                lock (IXRIRIX.Common.Logging.Logger.Targets) IXRIRIX.Common.Logging.Logger.Targets.Remove(log);
                Devices.Unload(_app, dev);
            }
        }

        // A call update whose call-route list is present but empty still brings the call to the hub.
        [Fact]
        public void CallUpdateWithEmptyCallRoutesShowsTheCall()
        {
            var dev = Load("u-alice", "msal-teams-alice");
            try
            {
                App.Until(() => dev.IsReady);
                Devices.Post(Bot, "{\"users\":[\"u-alice\"],\"eventName\":\"CallUpdated\",\"call\":{\"id\":\"tc3\",\"resource\":{\"state\":\"established\",\"source\":{\"endpointType\":\"default\"},\"callRoutes\":[]},"
                    + "\"botData\":{\"user\":{\"participationMethod\":\"Callee\"},\"otherSideUser\":{\"id\":\"4:+447700900125\"}},\"participants\":[{\"phone\":{\"id\":\"+447700900125\",\"displayName\":\"Eve Eames\"}}]}}");
                App.Until(() => Devices.CallTo(dev, "+447700900125")?.CallState == CallState.Connected);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }

        [Fact]
        public void TokenGraphRefusesLeavesTheDeviceNotReady()
        {
            Exception error = null;
            var dev = Load("u-alice", "msal-teams-expired", d => d.KeepAlive += (s, e) => error = error ?? e.Error);
            try
            {
                App.Until(() => error != null);
                Assert.Contains("Access token validation failure", error.Message);
                Assert.False(dev.IsReady);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
