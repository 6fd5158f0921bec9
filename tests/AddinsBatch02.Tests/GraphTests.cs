using System;
using System.Linq;
using System.Text;
using Addin.Graph.X;
using Autofac;
using Device.Graph;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Graph;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Storage;
using Xunit;

namespace AddinsBatch02.Tests
{
    // Teams for the user through Microsoft Graph (stubs/StubServers/Crm/Teams.cs): the add-in brings in a Teams device.
    // The Teams sign-in is the MSAL token cache kept in the program's storage.
    [Collection("App")]
    public class GraphTests
    {
        private const string ClientId = "5e3ce6c0-2b1f-4285-8d4b-75ee78787346";
        private readonly App _app;

        public GraphTests(App app)
        {
            _app = app;
            App.BrandingValues["GraphClientIdString"] = ClientId;
            App.BrandingValues["GraphRedirectUrlString"] = "http://localhost";
            App.BrandingValues["GraphScopesStringArray"] = "User.Read";
            App.BrandingValues["GraphClientSecretString"] = "teams-presence-secret";
            App.BrandingValues["GraphScopeString"] = "https://graph.microsoft.com/.default";
            App.BrandingValues["GraphSessionIdString"] = ClientId;
            IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
        }

        // An MSAL (v3) token cache holding the signed-in account with a valid access token for the Graph scopes.
        private void SignIn(string token, string uid)
        {
            const string env = "login.microsoftonline.com", tid = "t1";
            string home = uid + "." + tid, user = "alice@contoso.example";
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

        private GraphDevice Teams => _app.Session.DeviceHub.AllDevices.OfType<GraphDevice>().FirstOrDefault();

        private Availability Presence => Teams.PeerFeature().FetchMyAvailability().Result.Availability;

        private XGraphAddin Enable(string token, Configuration cfg, string uid = "u1")
        {
            SignIn(token, uid);
            var addin = Addins.Get<XGraphAddin>(_app, "GraphAddin");
            Addins.Enable(_app, addin, cfg.Save());
            App.Until(() => Teams != null);
            return addin;
        }

        [Fact]
        public void TeamsComesInForPresenceAndCalls()
        {
            var addin = Enable("msal-teams-alice", new Configuration { AllowCalls = true, FetchAvailability = true });
            try
            {
                App.Until(() => Teams.IsReady);
                Assert.Equal(Availability.OnThePhone, Teams.PeerFeature().FetchMyAvailability().Result.Availability);

                Assert.Null(Teams.TelephonyFeature().MakeCall("+442071000003").Result);
                Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("msteams:/l/call/0/0?users=4%3A") && u.EndsWith("442071000003"));
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
            App.Until(() => Teams == null);
        }

        [Fact]
        public void RefusedSignInLeavesTeamsNotReady()
        {
            var addin = Enable("msal-teams-expired", new Configuration { AllowCalls = true });
            try
            {
                System.Threading.Thread.Sleep(2000);
                Assert.False(Teams.IsReady);
                Assert.Null(Teams.PeerFeature());
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
            App.Until(() => Teams == null);
        }

        // A demo call answered (off hook) publishes "In a call" for the signed-in user with an app-only token of the
        // user's tenant; hanging up publishes Available again.
        [Fact]
        public void PublishOnACallShowsInACallWhileOffHook()
        {
            var addin = Enable("msal-teams-bob", new Configuration { PublishOnACall = true, FetchAvailability = true }, "u-bob");
            try
            {
                App.Until(() => Teams.IsReady);
                var hub = _app.Session.MergedCallHub;
                _app.Demo.SimulateIncomingCall("01632960441");
                App.Until(() => _app.Call("01632960441") != null);
                System.Threading.Thread.Sleep(1000); // the ringing's own publish (Available) lands first
                hub.Answer(_app.Call("01632960441")).Wait();
                App.Until(() => Presence == Availability.OnThePhone);
                hub.Hangup(_app.Call("01632960441")).Wait();
                App.Until(() => Presence == Availability.Available);
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
            App.Until(() => Teams == null);
        }

        // A wrong app secret: the sign-in refuses the app-only token, nothing is published and Teams stays up.
        [Fact]
        public void RefusedAppSecretPublishesNothing()
        {
            App.BrandingValues["GraphClientSecretString"] = "wrong-secret";
            IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
            var addin = Enable("msal-teams-bob", new Configuration { PublishOnACall = true, FetchAvailability = true }, "u-bob");
            try
            {
                App.Until(() => Teams.IsReady);
                var hub = _app.Session.MergedCallHub;
                var before = Presence;
                _app.Demo.SimulateIncomingCall("01632960442");
                App.Until(() => _app.Call("01632960442") != null);
                hub.Answer(_app.Call("01632960442")).Wait();
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(before, Presence);
                Assert.True(Teams.IsReady);
                hub.Hangup(_app.Call("01632960442")).Wait();
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
            App.Until(() => Teams == null);
        }
    }
}
