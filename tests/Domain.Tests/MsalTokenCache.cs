using System;
using System.Text;

namespace Domain.Tests
{
    // A Microsoft sign-in as MSAL keeps it: a (v3) token cache holding the user's account with a valid access token for the
    // given scopes, which the Graph stand-ins know by the token.
    public static class MsalTokenCache
    {
        public static string For(string clientId, string token, string scopes)
        {
            const string env = "login.microsoftonline.com", tid = "t1", uid = "u1", home = uid + "." + tid, user = "alice@contoso.example";
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Func<string, string> b64 = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var idToken = b64("{\"alg\":\"none\"}") + "." + b64("{\"aud\":\"" + clientId + "\",\"iss\":\"https://" + env + "/" + tid + "/v2.0\",\"oid\":\"" + uid
                + "\",\"tid\":\"" + tid + "\",\"preferred_username\":\"" + user + "\",\"name\":\"Alice Adams\"}") + ".";
            var common = "\"home_account_id\":\"" + home + "\",\"environment\":\"" + env + "\"";
            return "{\"Account\":{\"a\":{" + common + ",\"realm\":\"" + tid + "\",\"local_account_id\":\"" + uid + "\",\"username\":\"" + user + "\",\"authority_type\":\"MSSTS\"}},"
                + "\"IdToken\":{\"i\":{" + common + ",\"credential_type\":\"IdToken\",\"client_id\":\"" + clientId + "\",\"realm\":\"" + tid + "\",\"secret\":\"" + idToken + "\"}},"
                + "\"AccessToken\":{\"t\":{" + common + ",\"credential_type\":\"AccessToken\",\"client_id\":\"" + clientId + "\",\"realm\":\"" + tid
                + "\",\"target\":\"" + scopes + "\",\"secret\":\"" + token + "\",\"cached_at\":\"" + now + "\",\"expires_on\":\"" + (now + 3600)
                + "\",\"extended_expires_on\":\"" + (now + 3600) + "\"}},"
                + "\"RefreshToken\":{\"r\":{" + common + ",\"credential_type\":\"RefreshToken\",\"client_id\":\"" + clientId + "\",\"secret\":\"rt\"}},"
                + "\"AppMetadata\":{\"m\":{\"environment\":\"" + env + "\",\"client_id\":\"" + clientId + "\"}}}";
        }
    }
}
