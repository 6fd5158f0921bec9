/*
 * Derives licences from the pager codes in a user's server profile. GetLicences builds the profile
 * URL from the branding login server and the username, fetches it through GetStringWithRedirects
 * with Basic authentication, reads the comma-separated pager codes from the JSON and turns them
 * into licences through the branding. The HTTP client has automatic redirects switched off so
 * redirects are followed by hand, which lets the code decide per hop whether the credentials are
 * sent.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

namespace IXRIRIX.Common.Core.Providers
{
    public class PagerProvider: ILicenseProvider
    {
        public const string ProviderId = "PagerProvider";

        public string Id => ProviderId;

        private readonly HttpClient _httpClient;

        public PagerProvider()
        {
            _httpClient = HttpClientFactory.Default.CreateHttpClient(handler =>
            {
                handler.AllowAutoRedirect = false;
                return handler;
            });
        }

        public async Task<License[]> GetLicences(LoginCredentials credentials, string partnerId)
        {
            // LicensingUsername, when set, takes precedence over the login username for both the
            // URL and authentication.
            string username = credentials.LicensingUsername ?? credentials.Username;
            string applicationServer = Branding.Branding.Login.Server.Value;
            // Adds a trailing slash when missing so the relative path joins cleanly, e.g. a server
            // value of host/api becomes host/api/v2.0/user/bob/profile.
            if (!applicationServer.EndsWith("/"))
            {
                applicationServer += "/";
            }
            var url = $"{applicationServer}v2.0/user/{username}/profile";
            string json = await GetStringWithRedirects(url, username, credentials.Password);
            var profile = JObject.Parse(json);
            List<string> licences = new List<string>();
            var pagers = profile.SelectToken("Profile.additionalDetails.pager.$")?.ToString();
            if (!string.IsNullOrEmpty(pagers))
            {
                // Codes are trimmed and upper-cased and blanks dropped, so " ab, ,cd " yields AB
                // and CD.
                licences.AddRange(pagers.Split(',').Select(code => code.Trim().ToUpper()).Where(code => !string.IsNullOrEmpty(code)));
            }
            return License.ParseFromBranding(licences).ToArray();
        }

        /// <summary>
        /// Follows at most maxRedirects requests, five by default. A 2xx returns the body, a 3xx
        /// moves on to Location resolved against the current URI, a 401 throws an Unauthorized AuthoritiveFailureException
        /// and any other status throws.
        /// </summary>
        private async Task<string> GetStringWithRedirects(string url, string username, string password, int maxRedirects = 5)
        {
            var origin = new Uri(url);
            var current = origin;
            for (int i = 0; i < maxRedirects; ++i)
            {
                using var msg = new HttpRequestMessage(HttpMethod.Get, current);
                // Only hops that SharesOrigin accepts get the Basic header, so other hosts never
                // receive the password.
                if (SharesOrigin(origin, current))
                {
                    var basicAuthCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"));
                    msg.Headers.Authorization = new AuthenticationHeaderValue("Basic", basicAuthCredentials);
                }
                msg.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var response = await _httpClient.SendAsync(msg).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                if ((int)response.StatusCode >= 300 && (int)response.StatusCode <= 399)
                {
                    var location = response.Headers.Location;
                    // A relative Location is resolved against the URI just requested, not the
                    // first one.
                    current = location.IsAbsoluteUri ? location : new Uri(current, location);
                } else
                {
                    var error = new HttpResponseException(response.Headers, response.StatusCode, response.ReasonPhrase);
                    // Refused credentials are the server's answer, not a missing one.
                    throw response.StatusCode == System.Net.HttpStatusCode.Unauthorized
                        ? new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, error) : error;
                }
            }

            // Reached after maxRedirects requests that all answered with a redirect.
            throw new InvalidOperationException("Max number of redirects exceeded");
        }

        private static bool SharesOrigin(Uri origin, Uri target)
        {
            if (!string.Equals(origin.Host, target.Host, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (origin.Scheme == target.Scheme)
            {
                return origin.Port == target.Port;
            }
            // With different schemes the port is not compared, so http on port 80 to https on port
            // 443 of the same host still counts as shared, while https to http never does.
            return target.Scheme == Uri.UriSchemeHttps;
        }
    }
}
