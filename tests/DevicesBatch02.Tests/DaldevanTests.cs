using System;
using System.Linq;
using System.Text;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Storage;
using Xunit;

namespace DevicesBatch02.Tests
{
    // Device.Daldevan against stubs/StubServers/Crm/Daldevan.cs (CCS REST API and call events websocket). The Teams sign-in
    // is the MSAL token cache that the device keeps in its storage: the test puts a signed-in account there.
    [Collection("App")]
    public class DaldevanTests
    {
        private const string Calls = "https://events.daldevan.example/calls";
        private const string ClientId = "5e3ce6c0-2b1f-4285-8d4b-75ee78787346";
        private readonly App _app;

        public DaldevanTests(App app)
        {
            _app = app;
            Devices.Brand("DaldevanApiBaseURLString", "https://api.daldevan.example");
            Devices.Brand("DaldevanEventProxyUrlString", "wss://events.daldevan.example/events");
            Devices.Brand("GraphClientIdString", ClientId);
            Devices.Brand("GraphRedirectUrlString", "http://localhost");
            Devices.Brand("GraphScopesStringArray", "User.Read");
        }

        // An MSAL (v3) token cache holding the user's account with a valid access token for the Graph scopes.
        private void SignIn(string username, string token)
        {
            const string env = "login.microsoftonline.com", tid = "t1", uid = "u1", home = uid + "." + tid;
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Func<string, string> b64 = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var idToken = b64("{\"alg\":\"none\"}") + "." + b64("{\"aud\":\"" + ClientId + "\",\"iss\":\"https://" + env + "/" + tid + "/v2.0\",\"oid\":\"" + uid
                + "\",\"tid\":\"" + tid + "\",\"preferred_username\":\"" + username + "\",\"name\":\"" + username + "\"}") + ".";
            var common = "\"home_account_id\":\"" + home + "\",\"environment\":\"" + env + "\"";
            var json = "{\"Account\":{\"a\":{" + common + ",\"realm\":\"" + tid + "\",\"local_account_id\":\"" + uid + "\",\"username\":\"" + username
                + "\",\"authority_type\":\"MSSTS\"}},"
                + "\"IdToken\":{\"i\":{" + common + ",\"credential_type\":\"IdToken\",\"client_id\":\"" + ClientId + "\",\"realm\":\"" + tid + "\",\"secret\":\"" + idToken + "\"}},"
                + "\"AccessToken\":{\"t\":{" + common + ",\"credential_type\":\"AccessToken\",\"client_id\":\"" + ClientId + "\",\"realm\":\"" + tid + "\",\"target\":\"User.Read\",\"secret\":\""
                + token + "\",\"cached_at\":\"" + now + "\",\"expires_on\":\"" + (now + 3600) + "\",\"extended_expires_on\":\"" + (now + 3600) + "\"}},"
                + "\"RefreshToken\":{\"r\":{" + common + ",\"credential_type\":\"RefreshToken\",\"client_id\":\"" + ClientId + "\",\"secret\":\"rt\"}},"
                + "\"AppMetadata\":{\"m\":{\"environment\":\"" + env + "\",\"client_id\":\"" + ClientId + "\"}}}";
            var storage = new EncryptedStorageWithFallback(_app.Scope.Resolve<IKeyValueStorageFactory>().GetCommonStorage());
            storage.SetBytes("daldevan.bin", Encoding.UTF8.GetBytes(json)).Wait();
        }

        private IDevice Load(string username, string token, Action<IDevice> beforeLoad = null)
        {
            SignIn(username, token);
            return Devices.Load(_app, DeviceType.DaldevanTeams, new DeviceLoadInfo
            {
                Id = "daldevan-" + token, Username = "alice@contoso.example", ExternalTel = "+442071000001", OwnerName = "Alice Adams", UserId = "u-alice"
            }, beforeLoad);
        }

        private static string Party(string user, string name, string tel) =>
            "{\"userId\":\"" + user + "\",\"displayName\":\"" + name + "\",\"phoneNumber\":\"" + tel + "\"}";

        [Fact]
        public void SignsInListsPeersMakesCallsAndFollowsTheirEvents()
        {
            var dev = Load("alice@contoso.example", "msal-alice");
            try
            {
                App.Until(() => dev.IsReady);

                var peers = dev.PeerFeature().FetchPeers().Result;
                Assert.Equal(new[] { "Alice Adams", "Bob Brown", "Carol Clark" }, peers.Select(p => p.Contact.DisplayName).ToArray());
                Assert.True(string.IsNullOrEmpty(peers.Single(p => p.Id == "u-carol").Contact.Tel));

                // Make call: handed to Teams by its deep link; the call comes in through the events.
                Assert.Null(dev.TelephonyFeature().MakeCall("+442071000002").Result);
                Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("msteams:/l/call/0/0?users=4%3A"));
                Devices.Post(Calls, "{\"type\":\"callStart\",\"callId\":\"c1\",\"caller\":" + Party("u-alice", "Alice Adams", "+442071000001")
                    + ",\"callee\":" + Party("u-bob", "Bob Brown", "+442071000002") + "}");
                App.Until(() => Devices.CallTo(dev, "+442071000002")?.CallState == CallState.Ringing);
                Assert.Equal(CallDirection.Outgoing, Devices.CallTo(dev, "+442071000002").Direction);

                // Both sides' audio active: connected.
                Devices.Post(Calls, "{\"type\":\"participantsUpdate\",\"callId\":\"c1\",\"participants\":[{\"userId\":\"u-alice\",\"displayName\":\"Alice Adams\",\"phoneNumber\":\"+442071000001\",\"mediaState\":{\"audio\":\"Active\"}},"
                    + Party("u-bob", "Bob Brown", "+442071000002") + "]}");
                App.Until(() => Devices.CallTo(dev, "+442071000002")?.CallState == CallState.Connected);

                // An incoming call from the support queue, then both calls end.
                Devices.Post(Calls, "{\"type\":\"callStart\",\"callId\":\"c2\",\"caller\":" + Party("u-ext", "Dan Dee", "+447700900123")
                    + ",\"callee\":" + Party("u-alice", "Alice Adams", "+442071000001") + "}");
                App.Until(() => Devices.CallTo(dev, "+447700900123")?.Direction == CallDirection.Incoming);
                Devices.Post(Calls, "{\"type\":\"callEnd\",\"callId\":\"c2\",\"caller\":" + Party("u-ext", "Dan Dee", "+447700900123") + ",\"callee\":" + Party("u-alice", "Alice Adams", "") + "}");
                Devices.Post(Calls, "{\"type\":\"callEnd\",\"callId\":\"c1\",\"caller\":" + Party("u-alice", "Alice Adams", "") + ",\"callee\":" + Party("u-bob", "Bob Brown", "") + "}");
                App.Until(() => dev.TelephonyFeature().Calls.Length == 0);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }

        [Fact]
        public void TokenTheServiceRefusesLeavesTheDeviceNotReady()
        {
            Exception error = null;
            var dev = Load("alice@contoso.example", "msal-expired", d => d.KeepAlive += (s, e) => error = error ?? e.Error);
            try
            {
                App.Until(() => error != null);
                Assert.Contains("Invalid access token", error.Message);
                Assert.False(dev.IsReady);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
