using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// An add-in's OAuth 2 client: signs the user in, keeps the tokens (Tokens, TokensChanged so
    /// the add-in can save them) and refreshes them; GetAccessTokenAsync and RetryRequired plug
    /// into AuthorizingHandler.
    /// </summary>
    public class OAuthClient : IDisposable
    {
        private readonly string _description;
        private readonly ImageSet _image;
        private readonly Func<HttpResponseMessage, CancellationToken, Task<bool>> _needsNewAuthorization;
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        private OAuthResult _tokens;

        public OAuthClient(string description, ImageSet image, Func<HttpResponseMessage, CancellationToken, Task<bool>> needsNewAuthorization = null)
        {
            _description = description;
            _image = image;
            _needsNewAuthorization = needsNewAuthorization;
        }

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
        public Uri RedirectEndpoint { get; set; }
        public string GrantType { get; set; } = "authorization_code";
        public OAuthResponseMethod ResponseMethod { get; set; }
        public string Scope { get; set; }
        // Value of the "prompt" parameter of the authorize request, if any.
        public string PromptMode { get; set; }
        public IEnumerable<KeyValuePair<string, string>> ExtraParameters { get; set; }
        // Receives the redirect when set, instead of a sign-in window or loopback listener.
        public IWebServerExtensibility WebServer { get; set; }
        // The server gives expires_in in milliseconds.
        public bool ExpiresInMilliseconds { get; set; }
        // Client id and secret go in a Basic Authorization header instead of the form.
        public bool AlternativeClientAuth { get; set; }
        public bool IncludeScopeInAccessTokenRequest { get; set; }
        public HttpMethod TokenRequestMethod { get; set; } = HttpMethod.Post;
        public string Username { get; set; }
        public string Password { get; set; }

        public OAuthResult Tokens
        {
            get => _tokens;
            set
            {
                _tokens = value;
                TokensChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public event EventHandler TokensChanged;

        private OAuthParams CreateParams() => new OAuthParams
        {
            AuthorizeUri = AuthorizationEndpoint?.ToString(),
            TokenUri = TokenEndpoint?.ToString(),
            ClientId = ClientId,
            ClientSecret = ClientSecret,
            RedirectUri = RedirectEndpoint?.ToString(),
            GrantType = GrantType,
            Scope = Scope,
            State = Guid.NewGuid().ToString("N"),
            CustomParams = (ExtraParameters ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Concat(string.IsNullOrEmpty(PromptMode) ? new KeyValuePair<string, string>[0] : new[] { new KeyValuePair<string, string>("prompt", PromptMode) })
                .ToDictionary(kv => kv.Key, kv => kv.Value),
        };

        private async Task<OAuthResult> RequestTokens(Dictionary<string, string> parameters, OAuthFormWithFormResult form)
        {
            if (IncludeScopeInAccessTokenRequest && !string.IsNullOrEmpty(Scope))
                parameters["scope"] = Scope;
            if (AlternativeClientAuth)
                parameters.Remove("client_secret");
            var headers = AlternativeClientAuth
                ? new Dictionary<string, string> { ["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ClientId + ":" + ClientSecret)) }
                : null;
            var result = await OAuthProvider.Default.RequestAccessToken(parameters, TokenEndpoint.ToString(), TokenRequestMethod == HttpMethod.Get, false, headers).ConfigureAwait(false);
            if (ExpiresInMilliseconds && result.Json?["expires_in"] != null)
                result.Json["expires_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)result.Json["expires_in"] / 1000;
            return new OAuthResult(form, result.Json);
        }

        /// <summary>
        /// Signs the user in (or, with Username and Password, uses the password grant). The code is
        /// exchanged for tokens when a token endpoint is set; the result keeps the redirect URI.
        /// </summary>
        public async Task<OAuthResult> AuthorizeAsync(CancellationToken cancellationToken)
        {
            var p = CreateParams();
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                // The client's extra parameters (e.g. the database to sign in to) go with the password grant too.
                var parameters = p.CreatePasswordTokenParameters(Username, Password);
                foreach (var kv in p.CustomParams.Where(kv => !string.IsNullOrEmpty(kv.Value)))
                    parameters[kv.Key] = kv.Value;
                return Tokens = await RequestTokens(parameters, null).ConfigureAwait(false);
            }
            // The client-credentials grant asks for a token with the client's own id and secret, no sign-in page.
            if (GrantType == "client_credentials")
                return Tokens = await RequestTokens(new Dictionary<string, string> { ["grant_type"] = GrantType, ["client_id"] = ClientId, ["client_secret"] = ClientSecret }, null).ConfigureAwait(false);

            OAuthResult result;
            if (WebServer != null)
                result = new OAuthResult(await WaitForRedirectOnWebServer(p, cancellationToken).ConfigureAwait(false));
            else
                result = await OAuthProvider.Default.PerformOAuth(_description, _image, p, ResponseMethod, cancellationToken).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            if (result?.Uri == null)
                throw new OperationCanceledException("Authorization was cancelled.");
            // A code is taken only from the redirect that answers this sign-in, which carries back its state.
            if (!string.IsNullOrEmpty(result.Code) && System.Web.HttpUtility.ParseQueryString(result.Uri.Query)["state"] != p.State)
                throw new OAuthException("Incorrect state.");
            if (TokenEndpoint == null || string.IsNullOrEmpty(result.Code))
                return result;
            return Tokens = await RequestTokens(p.CreateExchangeTokenParameters(result.Code), result.FormResult).ConfigureAwait(false);
        }

        private async Task<OAuthFormWithFormResult> WaitForRedirectOnWebServer(OAuthParams p, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<OAuthFormWithFormResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            var route = RedirectEndpoint.AbsolutePath;
            WebServer.RegisterHttpRoute(route, new DelegateHttpRouteHandler(request =>
            {
                tcs.TrySetResult(new OAuthFormWithFormResult(request.Uri));
                return Task.FromResult(new PreparedHttpResponse(HttpStatusCode.OK, "text/html", Encoding.UTF8.GetBytes("<html><body>Sign-in complete. You can close this window.</body></html>"), Encoding.UTF8));
            }));
            try
            {
                using (cancellationToken.Register(() => tcs.TrySetCanceled()))
                {
                    Platform.Platform.Current.OpenUrlInBrowser(p.BuildAuthorizeUri(ResponseMethod));
                    return await tcs.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                WebServer.UnregisterHttpRoute(route);
            }
        }

        public async Task RefreshTokensAsync(CancellationToken cancellationToken)
        {
            var refreshToken = Tokens?.RefreshToken ?? throw new InvalidOperationException("Not authorized: no refresh token.");
            var result = await RequestTokens(CreateParams().CreateRefreshTokenParameters(refreshToken), null).ConfigureAwait(false);
            // Servers that keep the refresh token do not send it again.
            if (result.RefreshToken == null)
                result.Json["refresh_token"] = refreshToken;
            Tokens = result;
        }

        private bool IsExpired()
        {
            var expiresAt = (long?)Tokens?.Json?["expires_at"];
            // A minute's margin so the token does not lapse in flight.
            return expiresAt.HasValue && DateTimeOffset.FromUnixTimeSeconds(expiresAt.Value) < DateTimeOffset.UtcNow.AddMinutes(1);
        }

        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            // A password-grant or client-credentials client signs in on first use.
            if (Tokens == null && (GrantType == "client_credentials" || !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password)))
            {
                await _refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    if (Tokens == null)
                        await AuthorizeAsync(cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    _refreshLock.Release();
                }
            }
            if (Tokens?.RefreshToken != null && IsExpired())
            {
                await _refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    if (IsExpired())
                        await RefreshTokensAsync(cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    _refreshLock.Release();
                }
            }
            return Tokens?.AccessToken;
        }

        /// <summary>
        /// After a response that rejects the token (401, or what the add-in's check says), refreshes
        /// the tokens and tells the caller to send the request again.
        /// </summary>
        public async Task<bool> RetryRequired(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var rejected = _needsNewAuthorization != null
                ? await _needsNewAuthorization(response, cancellationToken).ConfigureAwait(false)
                : response.StatusCode == HttpStatusCode.Unauthorized;
            if (rejected && GrantType == "client_credentials")
                return await AuthorizeAsync(cancellationToken).ConfigureAwait(false) != null;
            if (!rejected || Tokens?.RefreshToken == null)
                return false;
            await RefreshTokensAsync(cancellationToken).ConfigureAwait(false);
            return true;
        }

        public void Dispose() => _refreshLock.Dispose();
    }
}
