using System;
using System.Web;
using Newtonsoft.Json.Linq;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// The outcome of a sign-in: the redirect it ended at (with the code) and/or the token
    /// endpoint's JSON (access_token, refresh_token, expires_in, token_type...).
    /// </summary>
    public class OAuthResult
    {
        public OAuthResult(OAuthFormWithFormResult formResult, JObject json = null, string error = null)
        {
            FormResult = formResult;
            Json = json;
            Error = error;
        }

        // Tokens that a server returned in its own shape, put into the standard fields.
        public OAuthResult(OAuthFormWithFormResult formResult, string accessToken, string tokenType, long expiresIn, string refreshToken, string error)
            : this(formResult, new JObject { ["access_token"] = accessToken, ["token_type"] = tokenType, ["expires_in"] = expiresIn, ["expires_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expiresIn, ["refresh_token"] = refreshToken }, error)
        {
        }

        public OAuthFormWithFormResult FormResult { get; }
        public JObject Json { get; }
        public string Error { get; }

        public Uri Uri => FormResult?.Uri;
        public string Code => Uri == null ? null : HttpUtility.ParseQueryString(Uri.Query)["code"];
        public string AccessToken => (string)Json?["access_token"];
        public string RefreshToken => (string)Json?["refresh_token"];
        public string TokenType => (string)Json?["token_type"];
        public long ExpiresIn => Json?["expires_in"] is JToken t && t.Type != JTokenType.Null ? (long)t : 0;
    }
}
