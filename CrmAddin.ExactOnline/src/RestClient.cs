/*
 * Wraps an Exact Online REST API for a CRM add-in, covering account and contact creation,
 * incremental sync, deletions, notes and image transfer. CreateAsync builds the client and then
 * runs InitializeAsync, which reads the current user and division so that every later
 * division-scoped path can start with that division number. Each public call builds an OData query
 * and goes through RetryableRequest into Send, whose HttpClient passes requests through an
 * authorizing handler backed by the shared OAuthClient. A 429 reply makes Send wait via
 * HandleTooManyRequestsAsync and resend, while an exhausted daily quota sets _disabledUntil and
 * throws. Refreshed OAuth tokens are handed back to the caller as JSON so they can be stored.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;

namespace CrmAddin.ExactOnline
{
    internal class RestClient : IDisposable
    {
        /// <summary>
        /// The only way to get an instance, because the constructor is private: the returned client
        /// already has Division, MyUserId and DivisionMoveDate filled in. A failure in
        /// InitializeAsync propagates and no client is returned.
        /// </summary>
        internal static async Task<RestClient> CreateAsync(ExactOnlineAddin addin, string server, string clientId, string clientSecret, string tokensRaw, Func<string, Task> refreshedTokensAsync)
        {
            var client = new RestClient(addin, server, clientId, clientSecret, tokensRaw, refreshedTokensAsync);
            await client.InitializeAsync().ConfigureAwait(false);

            return client;
        }

        internal static RawImage RawImageFromODataBinary(string binary)
        {
            // Null or empty input yields null rather than an empty image; any other value must be
            // valid base64, or Convert throws FormatException.
            if (string.IsNullOrEmpty(binary))
                return null;

            return new RawImage(Convert.FromBase64String(binary));
        }

        internal static string ODataBinaryFromRawImage(RawImage image)
        {
            // A null image, a null buffer and a zero-length buffer all give null, so callers send
            // no binary value instead of an empty string.
            if ((image?.Buffer?.Length ?? 0) == 0)
                return null;

            return Convert.ToBase64String(image.Buffer);
        }

        private RestClient(ExactOnlineAddin addin, string server, string clientId, string clientSecret, string tokensRaw, Func<string, Task> refreshedTokensAsync)
        {
            // The stored token JSON seeds the OAuth client, so a previously authorized session
            // resumes without a new login; invalid JSON throws here.
            _tokens = new OAuthResult(null, Newtonsoft.Json.Linq.JObject.Parse(tokensRaw), null);
            // Adds a slash only when needed. The API base address below uses the same check.
            var oauthUrl = new Uri(server + (server.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + "api/oauth2/token");
            // The retry predicate returns true only for 401 Unauthorized.
            _oauth = new OAuthClient(addin.GetDescription(), addin.GetIcons(),
                (hrm, ct) => Task.FromResult(hrm.StatusCode == System.Net.HttpStatusCode.Unauthorized))
            {
                ClientId = clientId,
                ClientSecret = clientSecret,
                GrantType = "authorization_code",
                ResponseMethod = OAuthResponseMethod.Local,
                Tokens = _tokens,
                RedirectEndpoint = new Uri("https://oauth-callback.example:21049/ExactOnline/"),
                TokenEndpoint = oauthUrl,
            };
            // Each token change is pushed back as serialized JSON, or null when there are no
            // tokens, so the caller can persist it for the next CreateAsync.
            _oauth.TokensChanged += async (sender, e) => await refreshedTokensAsync(_oauth.Tokens?.Json?.ToString()).ConfigureAwait(false);

            // The authorizing handler wraps the logging handler, so logged requests are the ones
            // that already carry the Bearer token.
            _restClient = HttpClientFactory.Default.CreateHttpClient((hch) => new AuthorizingHandler(addin.CreateLoggingHttpHandler(hch),
                _oauth.RetryRequired, _oauth.GetAccessTokenAsync, "Bearer"));
            // Paths passed to this client are relative, such as "123/crm/Contacts", and resolve
            // under this api/v1/ base.
            _restClient.BaseAddress = new Uri(server + (server.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + "api/v1/");
            _restClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Raises the per-host connection cap to 50 for this API host.
            System.Net.ServicePointManager.FindServicePoint(_restClient.BaseAddress).ConnectionLimit = 50;
        }

        /// <summary>
        /// Set by InitializeAsync and used as the first segment of every division-scoped path; it
        /// stays 0 until then.
        /// </summary>
        internal int Division { get; private set; }
        internal string MyUserId { get; private set; }
        internal DateTime DivisionMoveDate { get; private set; }

        private OAuthClient _oauth;
        private OAuthResult _tokens;
        private HttpClient _restClient;
        /// <summary>
        /// MinValue means no daily block is active; HandleTooManyRequestsAsync moves it forward
        /// when the daily quota runs out.
        /// </summary>
        private DateTimeOffset _disabledUntil = DateTimeOffset.MinValue;

        #region Dispose pattern

        private bool _disposedValue;

        /// <summary>
        /// The flag makes repeated Dispose calls no-ops, so the OAuth client and HttpClient are
        /// disposed at most once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _oauth.Dispose();
                    _restClient.Dispose();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        internal async Task InitializeAsync()
        {
            // Both lookups read results[0], so each response must hold at least one item or an
            // index exception is thrown.
            var myuserRes = await RetryableRequest<ODataResponse<ODataResults<Types.SystemMe>>>("current/Me").ConfigureAwait(false);
            MyUserId = myuserRes.d.results[0].UserId;
            Division = myuserRes.d.results[0].CurrentDivision;

            // Filters the division list to the current code and selects only the move date.
            var divRes = await RetryableRequest<ODataResponse<ODataResults<Types.Division>>>($"{Division}/system/Divisions?$filter=Code eq {Division}&$select=DivisionMoveDate").ConfigureAwait(false);
            DivisionMoveDate = divRes.d.results[0].DivisionMoveDate;
        }

        /// <summary>
        /// Only the first value of the header is parsed; a missing or non-numeric header gives
        /// false with value set to 0.
        /// </summary>
        private static bool TryGetHeaderValue(HttpResponseHeaders headers, string headerName, out int value)
        {
            if (headers.TryGetValues(headerName, out var values) &&
                int.TryParse(values.FirstOrDefault(), out value))
            {
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Same as the int overload but for the reset timestamps, which are Unix milliseconds and
        /// need 64 bits.
        /// </summary>
        private static bool TryGetHeaderValue(HttpResponseHeaders headers, string headerName, out long value)
        {
            if (headers.TryGetValues(headerName, out var values) &&
                long.TryParse(values.FirstOrDefault(), out var longValue))
            {
                value = longValue;
                return true;
            }

            value = 0;
            return false;
        }

        private async Task HandleTooManyRequestsAsync(HttpResponseHeaders headers)
        {
            // https://support.exactonline.com/community/s/knowledge-base#All-All-DNO-Content-ekb-rate-limit
            var minuteRemainingFound = TryGetHeaderValue(headers, "X-RateLimit-Minutely-Remaining", out int minutelyRemainingValue);
            // A missing or unparsable minutely header only logs, then falls through to the daily
            // check; if neither header gives a wait, the request is resent after 1 minute.
            if (minuteRemainingFound is true)
            {
                // Only an exhausted minutely quota triggers a wait here; a positive remaining
                // count moves on to the daily check.
                if (minutelyRemainingValue == 0)
                {
                    var minutelyResetFound = TryGetHeaderValue(headers, "X-RateLimit-Minutely-Reset", out long minutelyResetValue);
                    if (minutelyResetFound is true)
                    {
                        // The reset header is an absolute time in Unix milliseconds, so the wait
                        // is reset minus now; for example a reset 12,500 ms ahead waits 12,500 ms,
                        // and a reset already past waits 0.
                        var delay = (int)Math.Max(0, minutelyResetValue - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                        Logger.Warning($"Minutely API rate limit exceeded. Delaying for {delay}");
                        await Task.Delay(delay).ConfigureAwait(false);
                        return;
                    }

                    Logger.Warning($"Minutely API rate limit exceeded but cannot determine reset time. Delaying for 1 minute");
                    await Task.Delay(60000).ConfigureAwait(false);
                    return;
                }
            }
            else Logger.Warning("Cannot determine if minutely API rate limit was exceeded.");

            var dailyRemainingFound = TryGetHeaderValue(headers, "X-RateLimit-Daily-Remaining", out int dailyRemainingValue);
            if (dailyRemainingFound is true)
            {
                if (dailyRemainingValue == 0)
                {
                    // The daily reset is stored rather than awaited, since it can be hours away;
                    // the throw below stops the resend in Send.
                    var dailyResetFound = TryGetHeaderValue(headers, "X-RateLimit-Reset", out long dailyResetValue);
                    if (dailyResetFound is true)
                        _disabledUntil = DateTimeOffset.FromUnixTimeMilliseconds(dailyResetValue);
                    else
                    {
                        // Without a reset header the block lasts until the next UTC midnight: at
                        // 14:30 UTC, subtracting the time of day gives 00:00 today, and adding one
                        // day gives 00:00 tomorrow.
                        _disabledUntil = (DateTimeOffset.UtcNow - DateTimeOffset.UtcNow.TimeOfDay).AddDays(1);
                        Logger.Warning($"Daily API rate limit exceeded but cannot determine reset time, defaulting to: {_disabledUntil}");
                    }

                    throw new InvalidOperationException($"Daily API rate limit exceeded. No more requests until: {_disabledUntil}");
                }
            }
            else Logger.Warning("Cannot determine if daily API rate limit was exceeded.");

            Logger.Warning("API rate limit exceeded but cannot determine reset time. Delaying for 1 minute");
            await Task.Delay(60000).ConfigureAwait(false);
        }

        internal async Task<Types.CommNote> CreateCommNote(Types.CommNote note)
        {
            // A POST, because a body is passed; the created note comes back in the d wrapper.
            var res = await RetryableRequest<ODataResponse<Types.CommNote>>($"{Division}/activities/CommunicationNotes", note).ConfigureAwait(false);
            return res.d;
        }

        internal async Task<RawImage> DownloadImage(string url)
        {
            // Uses the same HttpClient, so the URL goes through the authorizing and logging
            // handlers, and a relative URL resolves against the API base.
            var response = await _restClient.GetByteArrayAsync(url).ConfigureAwait(false);
            return new RawImage(response);
        }

        /// <summary>
        /// The body decides the verb: null sends a GET, anything else a JSON POST.
        /// </summary>
        private async Task<T> RetryableRequest<T>(string uri, object body = null)
        {
            try
            {
                if (uri.Contains($"/{Division}/") && _disabledUntil > DateTimeOffset.UtcNow)
                    throw new InvalidOperationException($"Daily API rate limit exceeded. Requests blocked until: {_disabledUntil}");

                // No loop is used here because retrying is handled fully by the AuthorizationHandler
                // Unless the server returned a 429 and is configured to provide some timing info
                if (body == null)
                    return await Send<T>(uri).ConfigureAwait(false);
                else
                    return await Send<T>(uri, body).ConfigureAwait(false);
            }
            catch (OAuthException)
            {
                throw;
            }
        }

        internal async Task<Types.Contact> GetContactAccount(string id)
        {
            // The query collection URL-encodes its values when turned into a string, so the OData
            // filter with spaces and quotes is safe in the path.
            var query = HttpUtility.ParseQueryString("$select=Account");
            query["$filter"] = $"ID eq guid'{id}'";
            var res = await RetryableRequest<ODataResponse<Types.Contact>>($"{Division}/crm/Contacts?{query}").ConfigureAwait(false);

            return res.d;
        }

        private async Task<T> Send<T>(string uri, object body = null)
        {
            HttpResponseMessage response;

            // The content is disposed once the POST completes, and the response is still used
            // afterwards.
            if (body == null)
                response = await _restClient.GetAsync(uri).ConfigureAwait(false);
            else
            {
                using (var json = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))
                    response = await _restClient.PostAsync(uri, json).ConfigureAwait(false);
            }

            var status = (int)response.StatusCode;

            if (status == 429)
            {
                // https://support.exactonline.com/community/s/knowledge-base#All-All-DNO-Content-ekb-rate-limit

                await HandleTooManyRequestsAsync(response.Headers).ConfigureAwait(false);
                // Resends the same request after the wait; each further 429 repeats the wait and
                // resend, and only a daily-quota throw ends the cycle.
                return await Send<T>(uri, body).ConfigureAwait(false);
            }

            var responseBodyContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Any non-2xx status becomes an exception; the API message is used when present, or
            // for example "Error 500" when the body has none.
            if (status < 200 || 299 < status)
            {
                try
                {
                    var error = JsonConvert.DeserializeObject<ErrorResponse>(responseBodyContent);
                    throw new ExactApiException(error?.Error?.Message?.Value ?? $"Error {status}", error);
                }
                catch (JsonSerializationException)
                {
                    Logger.Error("Could not deserialize JSON error");
                    throw new IXRIRIX.Common.Exceptions.HttpResponseException((System.Net.HttpStatusCode)status, responseBodyContent);
                }
            }

            return JsonConvert.DeserializeObject<T>(responseBodyContent);
        }

        internal async Task<Types.Contact> CreateContact(Types.Contact contact)
        {
            var res = await RetryableRequest<ODataResponse<Types.Contact>>($"{Division}/crm/Contacts", contact).ConfigureAwait(false);
            return res.d;
        }

        internal async Task<Types.Account> CreateAccount(Types.Account account)
        {
            var res = await RetryableRequest<ODataResponse<Types.Account>>($"{Division}/crm/Accounts", account).ConfigureAwait(false);
            return res.d;
        }

        /// <summary>
        /// The L suffix marks an OData Int64 literal, so timestamp 12345 becomes "Timestamp gt
        /// 12345L"; only records newer than the last sync are returned.
        /// </summary>
        internal async Task<Types.Deleted[]> SyncDeleted(long timestamp)
        {
            var query = HttpUtility.ParseQueryString("$select=Timestamp,ID,Division,EntityType");
            query["$filter"] = $"Timestamp gt {timestamp}L";
            var res = await RetryableRequest<ODataResponse<ODataResults<Types.Deleted>>>($"{Division}/sync/Deleted?{query}").ConfigureAwait(false);

            return res.d.results;
        }

        internal async Task<T[]> Sync<T>(long timestamp) where T : Types.Entity, new()
        {
            // The entity type picks the sync endpoint; only Account and Contact are accepted, and
            // any other type throws before a request is made.
            var crmType = "";
            if (new T() is Types.Account)
                crmType = "CRM/Accounts";
            else if (new T() is Types.Contact)
                crmType = "CRM/Contacts";
            else
                throw new NotSupportedException("Unsupported entity type");

            var query = HttpUtility.ParseQueryString("");
            query["$filter"] = $"Timestamp gt {timestamp}L";
            // The select list is every public instance property of T, so adding a property to the
            // entity class also requests that field from the API.
            query["$select"] = string.Join(",", GetEntityFields(typeof(T)));
            var res = await RetryableRequest<ODataResponse<ODataResults<T>>>($"{Division}/sync/{crmType}?{query}").ConfigureAwait(false);

            return res.d.results;
        }

        private static string[] GetEntityFields(Type entityType)
        {
            // Names come straight from reflection, so a type with properties ID and Name yields
            // ["ID", "Name"].
            return entityType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Select(pi => pi.Name).ToArray();
        }

        internal async Task<Types.Account[]> AccountSearch(string filter)
        {
            // Timestamp is dropped from the select list because this reads the regular accounts
            // endpoint rather than the sync endpoint.
            var accountFields = GetEntityFields(typeof(Types.Account)).Except(new[] { "Timestamp" });
            var query = HttpUtility.ParseQueryString($"$select=" + string.Join(",", accountFields));
            query["$filter"] = filter;

            // Goes through the GetForResultAs extension instead of RetryableRequest and Send, so
            // the 429 waiting in Send does not apply to this search.
            var res = await _restClient.GetForResultAs<ODataResponse<ODataResults<Types.Account>>>($"{Division}/CRM/Accounts?{query}").ConfigureAwait(false);
            return res.d.results;
        }
    }
}
