using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// Runs the authorization-code flow and talks to token endpoints. Sign-in happens in the
    /// system browser with a loopback listener at the redirect URI; programs with a sign-in window
    /// override InnerPerformOAuthWithForm.
    /// </summary>
    public class DefaultOAuthProvider
    {
        public async Task<OAuthResult> PerformOAuth(string addinName, ImageSet addinIcon, OAuthParams p, OAuthResponseMethod method, CancellationToken cancellationToken = default)
        {
            var uri = p.BuildAuthorizeUri(method);
            var form = method == OAuthResponseMethod.Query
                ? await InnerPerformOAuthWithForm(addinName, addinIcon, uri, p.RedirectUri).ConfigureAwait(false)
                : await ListenForRedirect(uri, p.RedirectUri, cancellationToken).ConfigureAwait(false);
            // Null: the user closed the sign-in.
            if (form?.Uri == null)
                return null;

            var result = new OAuthResult(form);
            var error = System.Web.HttpUtility.ParseQueryString(form.Uri.Query)["error"];
            if (!string.IsNullOrEmpty(error))
                return new OAuthResult(form, null, error);
            if (!p.ExchangeCodeForToken || string.IsNullOrEmpty(result.Code))
                return result;
            var tokens = await RequestAccessToken(p.CreateExchangeTokenParameters(result.Code), p.TokenUri, headers: p.CustomExchangeHeaders).ConfigureAwait(false);
            return new OAuthResult(form, tokens.Json);
        }

        public Task<OAuthResult> PerformOAuthWithForm(OAuthParams p) => PerformOAuth(null, null, p, OAuthResponseMethod.Query);

        /// <summary>
        /// Posts the parameters as a form (or, with useGet, sends them in the query of a GET) and
        /// returns the endpoint's JSON; with basicAuth the client id and secret also go in a Basic
        /// Authorization header.
        /// </summary>
        public async Task<OAuthResult> RequestAccessToken(IDictionary<string, string> parameters, string tokenUri, bool useGet = false, bool basicAuth = false, IDictionary<string, string> headers = null)
        {
            var content = new FormUrlEncodedContent(parameters);
            var request = useGet
                ? new HttpRequestMessage(HttpMethod.Get, tokenUri + (tokenUri.Contains("?") ? "&" : "?") + await content.ReadAsStringAsync().ConfigureAwait(false))
                : new HttpRequestMessage(HttpMethod.Post, tokenUri) { Content = content };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (basicAuth && parameters.TryGetValue("client_id", out var id) && parameters.TryGetValue("client_secret", out var secret))
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(id + ":" + secret)));
            foreach (var h in headers ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(h.Key, h.Value);

            using (var client = HttpClientFactory.Default.CreateHttpClient())
            using (request)
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new HttpResponseException(response.Headers, response.StatusCode, body);
                var json = JObject.Parse(body);
                // Absolute expiry, so a stored token can later be seen to be stale.
                if (json["expires_in"] != null && json["expires_at"] == null)
                    json["expires_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)json["expires_in"];
                return new OAuthResult(null, json);
            }
        }

        public Task<OAuthResult> RequestAccessToken(IDictionary<string, string> parameters, OAuthParams p) =>
            RequestAccessToken(parameters, p.TokenUri, false, p.AlternativeClientAuth, p.CustomExchangeHeaders);

        public async Task<OAuthResult> RequestRefreshToken(OAuthParams p, string refreshToken)
        {
            var result = await RequestAccessToken(p.CreateRefreshTokenParameters(refreshToken), p.TokenUri, headers: p.CustomExchangeHeaders).ConfigureAwait(false);
            // Servers that keep the refresh token do not send it again.
            if (result.RefreshToken == null)
                result.Json["refresh_token"] = refreshToken;
            return result;
        }

        /// <summary>
        /// Shows the sign-in page and returns the redirect it ends at, or null when the user gives up.
        /// </summary>
        protected virtual Task<OAuthFormWithFormResult> InnerPerformOAuthWithForm(string addinName, ImageSet addinIcon, string uri, string redirectUri) =>
            ListenForRedirect(uri, redirectUri, CancellationToken.None);

        protected static bool IsAuthFinished(string redirectUri, string url, out Uri parsedUrl)
        {
            parsedUrl = null;
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(redirectUri) || !url.StartsWith(redirectUri, StringComparison.OrdinalIgnoreCase))
                return false;
            parsedUrl = new Uri(url);
            return true;
        }

        /// <summary>
        /// Opens the page in the system browser and waits for the browser to arrive at the
        /// (loopback) redirect URI; query and posted form fields end up in the returned URI's query.
        /// </summary>
        protected async Task<OAuthFormWithFormResult> ListenForRedirect(string uri, string redirectUri, CancellationToken cancellationToken)
        {
            var redirect = new Uri(redirectUri);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(redirect.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
                listener.Start();
                using (cancellationToken.Register(() => listener.Stop()))
                {
                    Platform.Platform.Current.OpenUrlInBrowser(uri);
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = await listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch (Exception) when (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }
                    var query = ctx.Request.Url.Query.TrimStart('?');
                    if (ctx.Request.HasEntityBody)
                    {
                        using (var reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding))
                        {
                            var body = await reader.ReadToEndAsync().ConfigureAwait(false);
                            query = string.Join("&", new[] { query, body }.Where(s => !string.IsNullOrEmpty(s)));
                        }
                    }
                    var page = Encoding.UTF8.GetBytes("<html><body>Sign-in complete. You can close this window.</body></html>");
                    ctx.Response.ContentType = "text/html; charset=utf-8";
                    ctx.Response.OutputStream.Write(page, 0, page.Length);
                    ctx.Response.Close();
                    return new OAuthFormWithFormResult(new UriBuilder(redirect) { Query = query }.Uri);
                }
            }
        }
    }
}
