using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// Endpoints, client and request settings of one OAuth 2 authorization-code (or password) flow.
    /// </summary>
    public class OAuthParams
    {
        public string AuthorizeUri { get; set; }
        public string TokenUri { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RedirectUri { get; set; }
        public string GrantType { get; set; } = "authorization_code";
        public string ResponseType { get; set; } = "code";
        public string Scope { get; set; }
        public string State { get; set; }
        // PKCE code verifier; set by RandomizePkceVerifier.
        public string PkceVerifier { get; set; }
        // After sign-in, exchange the code for tokens at TokenUri.
        public bool ExchangeCodeForToken { get; set; }
        // Client id and secret also go in a Basic Authorization header of the token request.
        public bool AlternativeClientAuth { get; set; }
        // Extra query parameters of the authorize request.
        public Dictionary<string, string> CustomParams { get; set; }
        public Func<string, Dictionary<string, string>> CustomExchangeTokenParameters { get; set; }
        public Dictionary<string, string> CustomExchangeHeaders { get; set; }

        /// <summary>
        /// The branded sign-in ("OAuth…String" branding keys).
        /// </summary>
        public static OAuthParams FromBranding()
        {
            string B(string key) => Branding.Branding.Current.TryGetStringOrDefault(key, null);
            return new OAuthParams
            {
                AuthorizeUri = B("OAuthAuthorizeUriString"),
                TokenUri = B("OAuthTokenUriString"),
                ClientId = B("OAuthClientIdString"),
                ClientSecret = B("OAuthClientSecretString"),
                RedirectUri = B("OAuthRedirectUriString"),
                Scope = B("OAuthScopeString"),
                ExchangeCodeForToken = true,
            };
        }

        public void RandomizePkceVerifier()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            PkceVerifier = Base64Url(bytes);
        }

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public string BuildAuthorizeUri(OAuthResponseMethod method = OAuthResponseMethod.Query)
        {
            var q = new Dictionary<string, string>
            {
                ["response_type"] = ResponseType,
                ["client_id"] = ClientId,
                ["redirect_uri"] = RedirectUri,
                ["scope"] = Scope,
                ["state"] = State,
            };
            if (method == OAuthResponseMethod.FormPost)
                q["response_mode"] = "form_post";
            if (!string.IsNullOrEmpty(PkceVerifier))
            {
                using (var sha = SHA256.Create())
                    q["code_challenge"] = Base64Url(sha.ComputeHash(Encoding.ASCII.GetBytes(PkceVerifier)));
                q["code_challenge_method"] = "S256";
            }
            foreach (var kv in CustomParams ?? new Dictionary<string, string>())
                q[kv.Key] = kv.Value;
            var query = string.Join("&", q.Where(kv => !string.IsNullOrEmpty(kv.Value))
                .Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
            return AuthorizeUri + (AuthorizeUri.Contains("?") ? "&" : "?") + query;
        }

        public Dictionary<string, string> CreateExchangeTokenParameters(string code)
        {
            if (CustomExchangeTokenParameters != null)
                return CustomExchangeTokenParameters(code);
            return WithoutEmpty(new Dictionary<string, string>
            {
                ["grant_type"] = GrantType,
                ["code"] = code,
                ["redirect_uri"] = RedirectUri,
                ["client_id"] = ClientId,
                ["client_secret"] = ClientSecret,
                ["code_verifier"] = PkceVerifier,
            });
        }

        public Dictionary<string, string> CreatePasswordTokenParameters(string username, string password) =>
            WithoutEmpty(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = username,
                ["password"] = password,
                ["client_id"] = ClientId,
                ["client_secret"] = ClientSecret,
                ["scope"] = Scope,
            });

        public Dictionary<string, string> CreateRefreshTokenParameters(string refreshToken) =>
            WithoutEmpty(new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["refresh_token"] = refreshToken,
                ["client_id"] = ClientId,
                ["client_secret"] = ClientSecret,
            });

        private static Dictionary<string, string> WithoutEmpty(Dictionary<string, string> d) =>
            d.Where(kv => !string.IsNullOrEmpty(kv.Value)).ToDictionary(kv => kv.Key, kv => kv.Value);
    }
}
