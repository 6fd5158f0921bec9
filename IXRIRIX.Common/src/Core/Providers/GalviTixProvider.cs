/*
 * Builds login credentials from an OAuth id_token. Fresh OAuth parameters go to OAuthFlow, and a
 * callback copies the id_token out of the JSON result. The token is then parsed as a JWT, and its
 * email claim becomes the username. The token itself becomes a permanent access token, and the
 * server is extended with a fixed path. A missing token or email throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Core.Providers
{
    public class GalviTixProvider : ICredentialsProvider2
    {
        public const string ProviderId = nameof(GalviTixProvider);

        public string Id => ProviderId;

        private HttpClient _httpClient = HttpClientFactory.Default.CreateHttpClient();
        public const string Tag = " GalviTix";

        public async Task<LoginCredentials> ProvideCredentials(CredentialsProvider2Options options)
        {
            Logger.Trace("options:" + options.VerboseDescription());

            var prms = OAuthParams.FromBranding();

            // These override the branding defaults, so each call carries its own state value and
            // PKCE verifier.
            prms.State = Guid.NewGuid().ToString();
            prms.RandomizePkceVerifier();

            // This stays null unless the callback runs and the response has an id_token, in which
            // case the check below throws.
            string idToken = null;

            await OAuthFlow.ExecuteWithOAuthTokenFromPreferences(token => Task.FromResult(token), prms,
                Tag, true, res =>
                {
                    idToken = res.Json.Value<string>("id_token");
                    return Task.CompletedTask;
                });

            if (idToken.IsNullOrEmpty())
            {
                throw new InvalidOperationException("Token is missing");
            }

            var jwt = JwtUtils.Parse(idToken);
            // The cast throws InvalidCastException if the payload is not a Dictionary<string,
            // object>.
            var payload = (Dictionary<string, object>)jwt.Payload;
            var email = payload.TryGetValue("email", out var emailValue) ? emailValue?.ToString() : null;
            if (email.IsNullOrEmpty())
            {
                throw new InvalidOperationException("E-mail is missing from the JWT payload");
            }

            var result = new LoginCredentials
            {
                AccessToken = AccessToken.Permanent(idToken),
                Username = email,
                Server = options.Credentials.Server + "/public/com.broadsoft.xsi-actions"
            };

            return result;
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
