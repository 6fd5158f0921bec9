/*
 * Supplies login credentials by running an OAuth flow, then exchanging the access token for a web
 * login and password from a userinfo endpoint. ProvideCredentials gets the token through
 * OAuthFlow, using the branding's OAuth parameters and a check that reads the username claim from
 * the token's JWT payload. It then passes that token to GetUserInfo. The returned credentials keep
 * the caller's server and carry the access token. Password changes are not supported.
 */
using Device.VeldeDor.Client.RestDTO;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Utils;

namespace Device.VeldeDor
{
    public class BoomProvider : ICredentialsProvider
    {
        public string Id => "BoomProvider";

        private readonly HttpClient _httpClient = HttpClientFactory.Default.CreateHttpClient();
        public const string Tag = "Boom";

        public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            Logger.Trace($"{nameof(creds)}:{creds}, {nameof(auto)}:{auto}");

            var oauthParams = OAuthParams.FromBranding();
            oauthParams.AlternativeClientAuth = true;


            // Parses the token as a JWT and pairs it with its username claim; the cast or the
            // indexer throws if the payload is not a dictionary or has no username key.
            Func<AccessToken, Task<AsyncResult<AccessToken, string>>> checkFunc = token =>
            {
                var payload = JwtUtils.Parse(token.Value).Payload;

                var usr = ((Dictionary<string, object>)payload)["username"].ToString();
                return Task.FromResult(new AsyncResult<AccessToken, string>(token, usr));
            };

            var resToken = await OAuthFlow.ExecuteWithOAuthTokenFromPreferences(checkFunc, oauthParams, Tag, true);
            UserInfoDto res = await GetUserInfo(resToken.AccessToken.Value);

            return new LoginCredentials {Username = res.Credentials.WebLogin, Server = creds.Server, Password = res.Credentials.WebPassword, AccessToken = resToken.AccessToken};
        }
        private async Task<UserInfoDto> GetUserInfo(string accessToken)
        {
            // The userinfo URL is built on the branding's token URI, with its path replaced by
            // /oauth/userinfo.
            var url = new UriBuilder(new Uri(OAuthParams.FromBranding().TokenUri).GetLeftPart());
            url.Path = "/oauth/userinfo";

            return await _httpClient.GetForResultAs<UserInfoDto>(url.ToString(), new Dictionary<string, string> {{ "Authorization", $"Bearer {accessToken}" }});
        }
        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }
    }
}
