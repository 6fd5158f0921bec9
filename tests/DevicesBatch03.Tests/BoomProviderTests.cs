using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Domain.Tests;
using IXRIRIX.Common.Core;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.VeldeDor's BoomProvider as the login reaches it: the session's ProviderHub asks the credentials provider that branding's
    // ProviderCredentialsString names; it opens the OAuth sign-in in the browser (the test App keeps the page it was asked to
    // open) and swaps the token for the account's web login at stubs/StubServers/Crm/VeldeDor.cs (/oauth).
    [Collection("App")]
    public class BoomProviderTests
    {
        private const string Authorize = "https://veldedor.example/oauth/authorize";
        private readonly App _app;

        public BoomProviderTests(App app)
        {
            _app = app;
        }

        // Asks the hub for credentials while the user signs in at the page it opened with this login and password.
        private LoginCredentials SignIn(string login, string password)
        {
            var brand = new Dictionary<string, string>
            {
                ["ProviderCredentialsString"] = "BoomProvider", ["OAuthAuthorizeUriString"] = Authorize, ["OAuthTokenUriString"] = "https://veldedor.example/oauth/token",
                ["OAuthClientIdString"] = "talradex", ["OAuthRedirectUriString"] = "http://127.0.0.1:17213/boom/"
            };
            foreach (var b in brand)
                Devices.Brand(b.Key, b.Value);
            try
            {
                var opened = _app.Desktop.Opened.Count;
                var creds = _app.Session.ProviderHub.ProvideCredentials(new LoginCredentials { Server = "veldedor.example" }, "demo", false);
                string page = null;
                App.Until(() => (page = _app.Desktop.Opened.Skip(opened).FirstOrDefault(u => u.StartsWith(Authorize))) != null);
                // The browser: the sign-in form posted, then its redirect followed to the program's listener.
                using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    var signedIn = browser.PostAsync(page, new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = login, ["password"] = password })).Result;
                    browser.GetAsync(signedIn.Headers.Location).Result.EnsureSuccessStatusCode();
                }
                return creds.Result;
            }
            finally
            {
                foreach (var b in brand)
                    Devices.Brand(b.Key, "");
            }
        }

        [Fact]
        public void SignsInAndGivesTheAccountsWebLogin()
        {
            var creds = SignIn("alice", "alice-pw");
            Assert.Equal(new[] { "alice", "alice-pw", "veldedor.example" }, new[] { creds.Username, creds.Password, creds.Server });
            Assert.NotNull(creds.AccessToken.Value);
        }

        [Fact]
        public void AWrongPasswordEndsTheSignIn()
        {
            var refused = Assert.Throws<AggregateException>(() => SignIn("alice", "not-alice-pw"));
            Assert.Equal("Sign-in was not completed: access_denied", Assert.IsType<OperationCanceledException>(refused.Flatten().InnerExceptions.Single()).Message);
        }
    }
}
