/*
 * Provides credentials from an OAuth token kept in preferences, using OAuth parameters read from
 * branding and the OnePass tag. The callback copies the incoming credentials, attaches the token
 * and sets the username from the token's sub claim.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Core.Providers
{
    public class OnePassProvider: ICredentialsProvider
    {
        public const string ProviderId = "OnePassProvider";

        public const string Tag = "OnePass";

        public string Id => ProviderId;

        public static OAuthParams GetOAuthParams()
        {
            return OAuthParams.FromBranding();
        }

        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string partnerId, bool auto)
        {
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(token =>
                {
                    var newCreds = (LoginCredentials) creds.Clone();
                    newCreds.AccessToken = token;

                    // The token's value is parsed as a JWT so its sub claim can become the
                    // username.
                    var jwt = JwtUtils.Parse(token.Value);
                    jwt.Payload.TryGetValue("sub", out object userId);
                    jwt.Payload.TryGetValue("externalId", out var externalId);
                    newCreds.Username = userId.ToString();
                    return Task.FromResult(newCreds);
                },
                GetOAuthParams(), Tag);
        }

    }
}
