using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;

namespace CrmAddin.Bigin
{
    // Zoho sign-in for Bigin: the data centres' account servers, and the OAuth client for one of them.
    internal static class OAuth
    {
        internal static string DefaultClientId => Branding.Current.TryGetStringOrDefault("CrmBiginClientIdString", "YOUR_CLIENT_ID");

        internal static string DefaultClientSecret => Branding.Current.TryGetStringOrDefault("CrmBiginClientSecretString", "YOUR_CLIENT_SECRET");

        private static JObject _servers;

        // The account server of a data centre, from Zoho's server list (fetched once); "us" when none is known.
        internal static async Task<string> GetAccountServerAsync(string location)
        {
            if (_servers == null)
                using (var http = HttpClientFactory.Default.CreateHttpClient(handler => handler))
                    _servers = JObject.Parse(await http.GetStringAsync("https://accounts.zoho.com/oauth/serverinfo").ConfigureAwait(false));
            return (string)_servers["locations"]?[location ?? "us"] ?? "https://accounts.zoho.com";
        }

        internal static OAuthClient CreateOAuthClient(BiginAddin addin, string baseUrl, string clientId, string clientSecret, OAuthResult tokens) =>
            new OAuthClient(addin.GetDescription(), addin.GetIcons())
            {
                ClientId = clientId,
                ClientSecret = clientSecret,
                AuthorizationEndpoint = new Uri(baseUrl + "/oauth/v2/auth"),
                TokenEndpoint = new Uri(baseUrl + "/oauth/v2/token"),
                RedirectEndpoint = new Uri("http://localhost/"),
                ResponseMethod = OAuthResponseMethod.Query,
                Scope = "ZohoBigin.modules.ALL,ZohoBigin.settings.fields.READ,ZohoBigin.users.READ",
                ExtraParameters = new Dictionary<string, string> { ["access_type"] = "offline", ["prompt"] = "consent" },
                Tokens = tokens,
            };
    }
}
