/*
 * HTTP client for the web CRM REST API. CreateRestClientAsync sets the base address, stores the
 * app token and gets a token before handing out the client. Every call goes through RetryableSend,
 * which makes sure the token is current and then sends a GET or a POST. On a 401 it renews the
 * token once, and it turns error bodies into WebCrmException. The token state and the
 * Authorization header are shared by all calls, and a single-slot semaphore guards them. Login
 * uses the app token, and refresh uses the refresh token, falling back to login when it fails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.WebCrm.Api
{
    internal class RestClient : BaseJsonApiClient
    {
        /// <summary>
        /// Sent as the authCode form field on each full login.
        /// </summary>
        private string _appToken;
        private TokenResponse _tokens;
        /// <summary>
        /// Stored one minute before the token actually arrived, so IsTokenValid expires it early.
        /// </summary>
        private DateTimeOffset _lastTokenReceived;
        private readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1);

        internal static async Task<RestClient> CreateRestClientAsync(HttpClient http, string appToken)
        {
            // Sets the base address on the HttpClient passed in, so the caller's instance is
            // changed.
            http.BaseAddress = new Uri("https://api.webcrm.com/");
            var client = new RestClient(http) { _appToken = appToken };
            // Login runs before the client is returned, so a login failure is thrown here as
            // WebCrmException.
            await client.UpdateAccessTokenAsync().ConfigureAwait(false);
            return client;
        }

        private RestClient(HttpClient http)
            : base(http)
        {
        }

        /// <summary>
        /// With no tokens ExpiresIn counts as 0, which makes the token invalid. Because the receipt
        /// time is stored a minute early, a 3600-second token counts as valid for 59 minutes.
        /// </summary>
        private bool IsTokenValid => _lastTokenReceived.AddSeconds(_tokens?.ExpiresIn ?? 0) > DateTimeOffset.UtcNow;

        internal async Task<JArray> QueryAsync(string query, int page = 1, int perPage = 50)
        {
            // The collection from ParseQueryString URL-encodes its values in ToString, giving
            // "Queries?script=SELECT+...&Page=1&Size=50".
            var parameters = HttpUtility.ParseQueryString("");
            parameters["script"] = query;
            parameters["Page"] = page.ToString();
            parameters["Size"] = perPage.ToString();
            return await RetryableSend<JArray>($"Queries?{parameters}").ConfigureAwait(false);
        }

        internal async Task<long> AddRecordAsync(string recordType, JObject record)
        {
            // Posts the record to the resource named by recordType and reads the response body as
            // a long.
            return await RetryableSend<long>(recordType, record).ConfigureAwait(false);
        }

        /// <summary>
        /// A request with no content is sent as GET and one with content as POST. A 401 forces a
        /// new token and tries again once; a second 401 is reported like any other error.
        /// </summary>
        private Task<T> RetryableSend<T>(string resource, object postContent = null) => RetryableSend<T>(resource, postContent, true);

        /// <summary>
        /// retryUnauthorized is false on the retry, so a second 401 does not loop.
        /// </summary>
        private async Task<T> RetryableSend<T>(string resource, object postContent, bool retryUnauthorized)
        {
            await UpdateAccessTokenAsync().ConfigureAwait(false);
            try
            {
                return await Send<T>(postContent == null ? HttpMethod.Get : HttpMethod.Post, resource, postContent).ConfigureAwait(false);
            }
            catch (HttpResponseException e)
            {
                if (HttpStatusCode.Unauthorized == e.StatusCode && retryUnauthorized)
                {
                    Logger.Info("Unauthorized. Refreshing access token.");
                    await UpdateAccessTokenAsync(force: true).ConfigureAwait(false);
                    return await RetryableSend<T>(resource, postContent, false).ConfigureAwait(false);
                }
                try
                {
                    // The error body is read as ErrorResponse. If it is not valid JSON, the
                    // original HTTP exception is rethrown instead.
                    throw WebCrmException.FromErrorResponse(JsonConvert.DeserializeObject<ErrorResponse>(e.Content));
                }
                catch (JsonException)
                {
                    throw e;
                }
            }
        }

        private async Task UpdateAccessTokenAsync(bool force = false)
        {
            var lockAcquired = false;
            try
            {
                // Wait(0) tries for the lock without blocking. A caller that finds it taken waits
                // for the holder to finish, then releases and returns without checking the token
                // itself.
                lockAcquired = _tokenLock.Wait(0);
                if (lockAcquired)
                {
                    if (!force && IsTokenValid) return;
                    Logger.Debug("Token is either not set or is expired. Getting new access token...");


                    // With no refresh token yet, a full login runs; otherwise the token is
                    // refreshed.
                    var tokens = string.IsNullOrEmpty(_tokens?.RefreshToken) ? await PostAuthLoginAsync().ConfigureAwait(false) : await PostAuthRefreshAsync().ConfigureAwait(false);

                    _tokens = tokens;
                    _lastTokenReceived = DateTimeOffset.UtcNow.AddMinutes(-1); // Refresh token 1 minute early because we may need to retry on network timeout.
                    // The header is set on the shared HttpClient, so every later request carries
                    // the new token.
                    HttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _tokens.AccessToken);
                }
                else
                {
                    await _tokenLock.WaitAsync().ConfigureAwait(false);
                    lockAcquired = true;
                }
            }
            finally
            {
                // Runs on both paths, including after a token request throws, so the lock is not
                // left held.
                if (lockAcquired) _tokenLock.Release();
            }
        }


        private async Task<TokenResponse> PostAuthLoginAsync()
        {
            TokenResponse response = null;
            try
            {
                // The app token is posted as a form field. An error status body is also read as
                // TokenResponse so its error fields can go into the exception.
                using (var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("authCode", _appToken) }))
                    response = await HttpClient.PostContentForResultAs<TokenResponse>("Auth/ApiLogin", content).ConfigureAwait(false);
            }
            catch (HttpResponseException e)
            {
                response = JsonConvert.DeserializeObject<TokenResponse>(e.Content);
            }

            if (response.IsError)
                throw WebCrmException.FromTokenResponse(response);

            return response;
        }

        private async Task<TokenResponse> PostAuthRefreshAsync()
        {
            TokenResponse response;
            try
            {
                var queryParams = new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("refreshToken", _tokens.RefreshToken) };
                // The refresh token is sent as a query parameter with no body. An error result
                // falls back to a full login.
                response = await PostAsync<TokenResponse>("Auth/ApiRefresh", null, queryParams).ConfigureAwait(false);
            }
            catch (HttpResponseException e)
            {
                response = JsonConvert.DeserializeObject<TokenResponse>(e.Content);
            }

            if (response.IsError)
            {
                Logger.Error("Failed to refresh access token. Trying full login instead...");
                response = await PostAuthLoginAsync().ConfigureAwait(false);
            }

            return response;
        }
    }

    public class WebCrmException : Exception
    {
        internal static WebCrmException FromTokenResponse(TokenResponse response)
        {
            // The message uses the first of ErrorDescription, Error or a fixed text that is not
            // null.
            return new WebCrmException(response.ErrorDescription ?? response.Error ?? "Failed to retrieve tokens");
        }

        internal static WebCrmException FromErrorResponse(ErrorResponse response)
        {
            // For example, Type "ValidationException", Message "Bad input" and Issues ["a", "b"]
            // give "ValidationException occurred: Bad input. a; b". Each entry of ErrorsInfo then
            // adds a line "Error n: description (id)", and the end is trimmed.
            var message = new StringBuilder().AppendFormat("{0} occurred", response.Type ?? "Unknown exception");
            if (!string.IsNullOrWhiteSpace(response.Message))
                message.AppendFormat(": {0}. ", response.Message.Trim());
            else
                message.Append(". ");

            if (response.Issues?.Length > 0)
                message.Append(string.Join("; ", response.Issues));

            if (response.ErrorsInfo?.Length > 0)
            {
                message.Append(Environment.NewLine);
                for (var i = 0; i < response.ErrorsInfo.Length; i++)
                {
                    // Numbering starts at 1, and a null ErrorId is shown as NONE.
                    message.AppendFormat("Error {0}: {1} ({2}){3}", i + 1, response.ErrorsInfo[i].Description, response.ErrorsInfo[i].ErrorId ?? "NONE", Environment.NewLine);
                }
            }
            return new WebCrmException(message.ToString().Trim());
        }

        #region Boilerblate
        public WebCrmException() { }
        public WebCrmException(string message) : base(message) { }
        public WebCrmException(string message, Exception innerException) : base(message, innerException) { }
        protected WebCrmException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion Boilerblate
    }

    /// <summary>
    /// Body of a login or refresh response, on success and on failure. ExpiresIn is read as seconds
    /// by IsTokenValid.
    /// </summary>
    public class TokenResponse
    {
        // Registration
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }

        // Error
        public string Error { get; set; }
        public string ErrorDescription { get; set; }
        public bool IsError { get; set; }

        public int ExpiresIn { get; set; }
        public string TokenType { get; set; }

        public int SystemId { get; set; }
    }

    /// <summary>
    /// Body of a failed API response, read by RetryableSend to build a WebCrmException.
    /// </summary>
    public class ErrorResponse
    {
        public string[] Issues { get; set; }
        public ErrorInfo[] ErrorsInfo { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }

    public class ErrorInfo
    {
        public string ErrorId { get; set; }
        public string Description { get; set; }
        public JToken Details { get; set; }
    }
}
