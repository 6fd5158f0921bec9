/*
 * Supplies OAuth access tokens to the SDK client and keeps one token per client id in preferences.
 * The constructor loads any stored token. CheckToken and GetToken then decide whether to use it,
 * refresh it or run a full authorization, and Authorize saves whatever it obtains back under the
 * same tag. A caller-given client id and secret override the values from branding.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.AddressBook;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.OAuth.Jwt;

namespace Device.Caltetix
{
    public class SimpleAuthorizationTokenProvider : ConnectSDK.Common.IAuthorizationTokenProvider
    {
        /// <summary>
        /// Builds the preference key; for example, client id "abc" gives "Caltetix_abc".
        /// </summary>
        public static string GetPrefTag(string clientId)
        {
            return "Caltetix_" + clientId;
        }
        
        public SimpleAuthorizationTokenProvider(string clientId = null, string clientSecret = null)
        {
            CustomClientId = clientId;
            CustomClientSecret = clientSecret;
            
            // An empty or null id falls back to the branding client id, the same id Authorize
            // uses, so the load and the save use the same tag.
            var currentClientId = clientId.IsNullOrEmpty() ? OAuthParams.FromBranding().ClientId : clientId;
            Token = OAuthFlow.LoadTokenFromPreferences(GetPrefTag(currentClientId));
        }

        public string CustomClientId { get; }
        public string CustomClientSecret { get; }
        
        public async Task Authorize(bool refresh = false)
        {
            var o = OAuthParams.FromBranding();

            if (!CustomClientId.IsNullOrEmpty())
            {
                o.ClientId = CustomClientId;
            }

            if (!CustomClientSecret.IsNullOrEmpty())
            {
                o.ClientSecret = CustomClientSecret;
            }

            // Replaces any custom parameters coming from branding with a single fixed acr_values
            // entry.
            o.CustomParams = new Dictionary<string, string>()
            {
                {
                    "acr_values", "deviceId:1824D326-43CE-4676-8168-83AEC699F673"
                }
            };

            o.RandomizePkceVerifier();
            
            var tag = GetPrefTag(o.ClientId);
            
            OAuthResult result;
            // A refresh reuses the stored refresh token; otherwise the full flow runs with a
            // form-post response.
            if (refresh)
            {
                result = await OAuthProvider.Default.RequestRefreshToken(o, Token.RefreshToken);
            }
            else
            {
                result = await OAuthProvider.Default.PerformOAuth(
                    null,
                    null,
                    o,
                    OAuthResponseMethod.FormPost);
            }
            


            // A null result is reported as a cancellation and leaves Token unchanged.
            if (result == null)
            {
                throw new System.Exception("Authentication cancelled");
            }

            Token = AccessToken.FromOAuthResult(result);
            OAuthFlow.SaveAcessTokenToPreferences(Token, tag);
        }

        public AccessToken Token { get; private set; }

        public Task<bool> CheckToken()
        {
            return InnerGetToken();
        }

        /// <summary>
        /// Returns true when a new token was obtained and false when the stored one is still valid.
        /// An expired token is refreshed first, and any refresh failure falls back to the full
        /// authorization.
        /// </summary>
        private async Task<bool> InnerGetToken()
        {
            if (Token == null || Token.Value == null)
            {
                await Authorize();
                return true;
            }

            if (Token.IsExpired)
            {
                try
                {
                    await Authorize(true);
                }
                catch
                {
                    await Authorize();
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Makes sure a usable token is present first, then returns its value.
        /// </summary>
        public async Task<string> GetToken(string scope)
        {
            await InnerGetToken();
            return Token.Value;
        }
    }
}
