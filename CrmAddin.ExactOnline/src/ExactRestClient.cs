/*
 * Wraps a REST API for the CRM add-in. The private constructor wires an OAuth client whose tokens
 * feed a bearer-authorizing HttpClient, and the async factory then runs InitializeAsync to fill in
 * the user, division and division move date. Most entity calls build a division-prefixed relative
 * OData URI and pass it to RetryableRequest, which hands it to Send for a GET or POST. Send waits
 * out HTTP 429 replies through HandleTooManyRequestsAsync and then resends, and turns other
 * non-2xx replies into exceptions. HandleTooManyRequestsAsync and RetryableRequest share
 * _disabledUntil, the time stored when the daily limit runs out, and the generic types at the end
 * unwrap the OData "d" envelope.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;
using System.Web;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using CrmAddin.ExactOnline.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
// ReSharper disable MemberCanBePrivate.Global - methods should be visible as public (if public) even if not currently used.
// ReSharper disable UnusedMember.Global - methods should be visible as public (if public) even if not currently used.
// ReSharper disable BadIndent

namespace CrmAddin.ExactOnline
{
    internal class ExactRestClient : System.IDisposable
    {
        /// <summary>
        /// Property names left out of the $select list that AccountSearch builds from Account's
        /// public properties.
        /// </summary>
        internal static readonly string[] _accountSearchExcludeFields = { nameof(Account.Timestamp) };

        private readonly OAuthClient _oauth;
        /// <summary>
        /// Token set parsed from the raw JSON given to the constructor; it also becomes the OAuth
        /// client's starting tokens.
        /// </summary>
        private readonly OAuthResult _tokens;
        /// <summary>
        /// Shared client for every API call; its handler chain asks _oauth for access tokens, so it
        /// is built after _oauth.
        /// </summary>
        private readonly HttpClient _restClient;

        // ReSharper disable once InconsistentNaming
        private DateTimeOffset _disabledUntil;
        /// <summary>
        /// The constructor cannot await, so callers get an instance only after InitializeAsync has
        /// set Division, MyUserId and DivisionMoveDate; a wantedDivision of 0 means the user's
        /// current division is used.
        /// </summary>
        internal static async Task<ExactRestClient> CreateAsync(ExactOnlineAddin addin, string server, string clientId, string clientSecret, string tokensRaw, Func<string, Task> refreshedTokensAsync, int wantedDivision)
        {
            var retval = new ExactRestClient(addin, server, clientId, clientSecret, tokensRaw, refreshedTokensAsync);
            await retval.InitializeAsync(wantedDivision).ConfigureAwait(false);
            return retval;
        }

        /// <summary>
        /// Division number put in front of every division-scoped URI; it stays 0 until
        /// InitializeAsync runs.
        /// </summary>
        internal int Division { get; private set; }
        internal string MyUserId { get; private set; }
        internal DateTime DivisionMoveDate { get; private set; }

#region Constructor

        private ExactRestClient(ExactOnlineAddin addin, string server, string clientId, string clientSecret, string tokensRaw, Func<string, Task> refreshedTokensAsync)
        {
            // JObject.Parse throws on text that is not a JSON object, so bad stored tokens make
            // construction fail before any request.
            _tokens = new OAuthResult(null, JObject.Parse(tokensRaw));
            // A server value without a trailing slash gets one before api/oauth2/token; a value
            // that already ends in a slash is used as is.
            Uri tokenEndPoint = new Uri(server + (server.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + "api/oauth2/token");
            // The delegate answers true only for a 401 Unauthorized response.
            _oauth = new OAuthClient(addin.GetDescription(), addin.GetIcons(), (hrm, ct) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                ClientId = clientId,
                ClientSecret = clientSecret,
                GrantType = "authorization_code",
                ResponseMethod = OAuthResponseMethod.FormPost,
                Tokens = _tokens,
                RedirectEndpoint = new Uri("https://callback.galnotec.net:21049/ExactOnline/"),
                TokenEndpoint = tokenEndPoint,
            };
            // Whenever the OAuth client's tokens change, their JSON text, or null when there are
            // none, goes to the caller's callback so that the refreshed tokens reach it.
            _oauth.TokensChanged += async (sender, e) => await refreshedTokensAsync(_oauth.Tokens?.Json?.ToString()).ConfigureAwait(false);
            // Each request passes through AuthorizingHandler, which takes its access token from
            // the OAuth client and sends it with the Bearer scheme, and then through the add-in's
            // logging handler.
            _restClient = HttpClientFactory.Default.CreateHttpClient(hch =>
                new AuthorizingHandler(addin.CreateLoggingHttpHandler(hch)
                    , _oauth.RetryRequired, _oauth.GetAccessTokenAsync, "Bearer"));
            // As for the token endpoint, a slash is added only when the server lacks one.
            _restClient.BaseAddress = new Uri(server + (server.EndsWith("/", StringComparison.Ordinal) ? "" : "/") + "api/v1/");
            // Asks for JSON on every request, which matches what Send deserializes.
            _restClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // ServicePointManager settings apply per endpoint across the process, so every client
            // of this host gets the limit of 50 connections.
            ServicePointManager.FindServicePoint(_restClient.BaseAddress).ConnectionLimit = 50;
        }

#endregion Constructor

#region IDisposable

        private bool _disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Runs only once because the flag is set at the end, so later calls do nothing; the OAuth
        /// client and HttpClient are disposed only when disposing is true.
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
            System.GC.SuppressFinalize(this);
        }

#endregion IDisposable

#region Asynchronous processing

#region Tasks

        /// <summary>
        /// Initializes this class by discovering the current user, the division to use
        /// and that division's move date.
        /// </summary>
        internal async Task InitializeAsync(int wantedDivision)
        {
            // current/Me is not division-scoped; its first result supplies both the user ID and
            // the fallback division.
            var me = await RetryableRequest<ODataResponse<ODataResults<SystemMe>>>("current/Me").ConfigureAwait(false);
            MyUserId = me.D.Results[0].UserId;

            if (wantedDivision != 0)
            {
                Division = wantedDivision;
            }
            else
            {
                Division = me.D.Results[0].CurrentDivision;
                Logger.Warning("No division configured. Using user's current division: " + Division);
            }
            // Looks up the chosen division by code and selects only its move date; with Division
            // 123 the URI is 123/system/Divisions?$filter=Code eq 123&$select=DivisionMoveDate.
            var division = await RetryableRequest<ODataResponse<ODataResults<Division>>>($"{Division}/system/Divisions?$filter=Code eq {Division}&$select=DivisionMoveDate").ConfigureAwait(false);
            DivisionMoveDate = division.D.Results[0].DivisionMoveDate;
        }
        /// <summary>
        /// Parses the first value of the header; a missing header or text that does not parse gives
        /// 0 and false.
        /// </summary>
        private static bool TryGetHeaderValue(HttpResponseHeaders headers, string headerName, out int value)
        {
            if (headers.TryGetValues(headerName, out var values) && int.TryParse(values.FirstOrDefault(), out value))
            {
                return true;
            }
            value = 0;
            return false;
        }
        /// <summary>
        /// Long variant for the reset headers, because a Unix time in milliseconds is larger than
        /// an int can hold.
        /// </summary>
        private static bool TryGetHeaderValue(HttpResponseHeaders headers, string headerName, out long value)
        {
            if (headers.TryGetValues(headerName, out var values) && long.TryParse(values.FirstOrDefault(), out var i))
            {
                value = i;
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Decides how to wait after a 429 by reading the rate-limit headers, minutely first and
        /// then daily. If only the minutely limit is spent it waits for that reset and returns, and
        /// if the daily limit is spent it throws. In every other case it waits one minute. Send
        /// resends the request once this method returns.
        /// </summary>
        private async Task HandleTooManyRequestsAsync(HttpResponseHeaders headers)
        {
            if (TryGetHeaderValue(headers, "X-RateLimit-Minutely-Remaining", out int remaining))
            {
                if (remaining == 0)
                {
                    if (TryGetHeaderValue(headers, "X-RateLimit-Minutely-Reset", out long minutelyReset))
                    {
                        // Waits until the reset time and never a negative amount: a reset 1500 ms
                        // from now gives a 1500 ms delay, and a reset already in the past gives 0.
                        var delay = (int)Math.Max(0, minutelyReset - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                        Logger.Warning("Minutely API rate limit exceeded. Delaying for " + delay);
                        await Task.Delay(delay).ConfigureAwait(false);
                        return;
                    }
                    Logger.Warning("Minutely API rate limit exceeded but cannot determine reset time. Delaying for 1 minute");
                    await Task.Delay(60000).ConfigureAwait(false);
                    return;
                }
            }
            else
            {
                Logger.Warning("Cannot determine if minutely API rate limit was exceeded.");
            }

            if (TryGetHeaderValue(headers, "X-RateLimit-Daily-Remaining", out remaining))
            {
                if (remaining == 0)
                {
                    if (TryGetHeaderValue(headers, "X-RateLimit-Reset", out long reset))
                    {
                        // The header is read as a Unix time in milliseconds, and RetryableRequest
                        // compares the current time against it.
                        _disabledUntil = DateTimeOffset.FromUnixTimeMilliseconds(reset);
                    }
                    else
                    {
                        // Falls back to the next UTC midnight: at 14:30 UTC, taking away the time
                        // of day gives 00:00 today, and adding one day gives 00:00 tomorrow.
                        _disabledUntil = (DateTimeOffset.UtcNow - DateTimeOffset.UtcNow.TimeOfDay).AddDays(1);
                        Logger.Warning("Daily API rate limit exceeded but cannot determine reset time, defaulting to: " + _disabledUntil);
                    }
                    // Throwing here also ends Send's resend loop, so the caller gets the error.
                    throw new InvalidOperationException("Daily API rate limit exceeded. No more requests until: " + _disabledUntil);
                }
            }
            else
            {
                Logger.Warning("Cannot determine if daily API rate limit was exceeded.");
            }
            // Reached when the headers are missing or show requests still left, for example when
            // the minutely and daily remaining counts are both above zero.
            Logger.Warning("API rate limit exceeded but cannot determine reset time. Delaying for 1 minute");
            await Task.Delay(60000).ConfigureAwait(false);
        }

        /// <summary>
        /// POSTs the note to the division's communication notes and returns the stored record from
        /// the d envelope.
        /// </summary>
        internal async Task<RelatedCommNote> CreateCommNote(RelatedCommNote note)
        {
            var response = await RetryableRequest<ODataResponse<RelatedCommNote>>($"{Division}/activities/CommunicationNotes", note).ConfigureAwait(false);
            return response.D;
        }
        /// <summary>
        /// Goes through the authorizing client, so the bearer token is attached, and a relative URL
        /// would resolve against the api/v1/ base.
        /// </summary>
        internal async Task<RawImage> DownloadImage(string url)
        {
            return new RawImage(await _restClient.GetByteArrayAsync(url).ConfigureAwait(false));
        }

        /// <summary>
        /// Null or empty text gives null instead of an empty image; any other text must be valid
        /// Base64, or Convert throws FormatException.
        /// </summary>
        internal static RawImage RawImageFromODataBinary(string binary)
        {
            if (string.IsNullOrEmpty(binary))
            {
                return null;
            }
            return new RawImage(Convert.FromBase64String(binary));
        }

        /// <summary>
        /// A null image, a null buffer or an empty buffer all give null, so no empty Base64 string
        /// is sent.
        /// </summary>
        internal static string ODataBinaryFromRawImage(RawImage image)
        {
            if ((image?.Buffer?.Length ?? 0) == 0)
            {
                return null;
            }
            return Convert.ToBase64String(image.Buffer);
        }

        /// <summary>
        /// Sends an API request, refusing division requests while the daily rate limit is exhausted.
        /// </summary>
        /// <param name="uri">The URI to pass to the underlying HTTP client.</param>
        /// <param name="body">The body of the POST request.</param>
        private async Task<T> RetryableRequest<T>(string uri, object body = null)
        {
            try
            {
                // _disabledUntil holds its default, a time in the past, until
                // HandleTooManyRequestsAsync stores a daily reset time.
                if (uri.Contains($"/{Division}/") && (DateTimeOffset.UtcNow < _disabledUntil))
                {
                    throw new InvalidOperationException("Daily API rate limit exceeded. Requests blocked until: " + _disabledUntil);
                }
                // A null body makes Send issue a GET; any other body is serialized and POSTed.
                return body == null
                    ? await Send<T>(uri).ConfigureAwait(false)
                    : await Send<T>(uri, body).ConfigureAwait(false);
            }
            catch (OAuthException)
            {
                throw;
            }
        }

        internal async Task<Contact> GetContactAccount(string id)
        {
            var qs = HttpUtility.ParseQueryString("$select=Account");
            // Single quotes in the ID are doubled as OData literal escaping, so a'b becomes
            // guid'a''b'; the query selects only the Account field.
            qs["$filter"] = "ID eq guid'" + id?.Replace("'", "''") + "'";
            var response = await RetryableRequest<ODataResponse<Contact>>($"{Division}/crm/Contacts?{qs}")
                .ConfigureAwait(false);
            return response.D;
        }

        /// <summary>
        /// Does one GET or POST and maps the reply. A 429 waits through HandleTooManyRequestsAsync
        /// and then calls Send again with the same arguments, which repeats until another status
        /// comes back or the wait throws. A 2xx reply is deserialized as T, and any other status
        /// becomes an exception.
        /// </summary>
        private async Task<T> Send<T>(string uri, object body = null)
        {
            HttpResponseMessage response;
            if (body == null)
            {
                response = await _restClient.GetAsync(uri).ConfigureAwait(false);
            }
            else
            {
                // The content is disposed once PostAsync finishes; a resend after a 429 serializes
                // the body again.
                using (var json = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))
                {
                    response = await _restClient.PostAsync(uri, json).ConfigureAwait(false);
                }
            }
            var code = (int)(response.StatusCode);
            if (code == 429)
            {
                await HandleTooManyRequestsAsync(response.Headers).ConfigureAwait(false);
                return await Send<T>(uri, body).ConfigureAwait(false);
            }
            var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Any status outside 200-299, such as 404 or 500, counts as an error.
            if ((code < 200) || (299 < code))
            {
                ErrorResponse errorResponse;
                // An error body that cannot be mapped onto ErrorResponse raises
                // HttpResponseException with the raw text; a body that maps raises
                // ExactApiException.
                try
                {
                    errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(str);
                }
                catch (JsonSerializationException)
                {
                    Logger.Error("Could not deserialize JSON error");
#pragma warning disable CA2201
                    throw new HttpResponseException((HttpStatusCode)code, str);
#pragma warning restore CA2201
                }
                // Uses the server's message when there is one, and otherwise text such as Error
                // 500.
                throw new ExactApiException(errorResponse?.Error?.Message?.Value ?? $"Error {code}", errorResponse);
            }
            // A success body is mapped straight onto T, which in this class is an ODataResponse
            // wrapper.
            return JsonConvert.DeserializeObject<T>(str);
        }
        internal async Task<Contact> CreateContact(Contact contact)
        {
            // POSTs the new contact; the d field of the reply holds the stored contact.
            var response = await RetryableRequest<ODataResponse<Contact>>($"{Division}/crm/Contacts", contact)
                .ConfigureAwait(false);
            return response.D;
        }

        internal async Task<Account> CreateAccount(Account account)
        {
            // POSTs the new account; the d field of the reply holds the stored account.
            var response = await RetryableRequest<ODataResponse<Account>>($"{Division}/crm/Accounts", account)
                .ConfigureAwait(false);
            return response.D;
        }
        /// <summary>
        /// Returns the records deleted in ExactOnline since the given timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp after which deletions are returned.</param>
        /// <returns>Array of deleted-record sync entries.</returns>
        internal async Task<Deleted[]> SyncDeleted(long timestamp)
        {
            var qs = HttpUtility.ParseQueryString("$select=Timestamp,ID,Division,EntityType");
            // The L suffix marks an OData 64-bit literal, so timestamp 5000 gives Timestamp gt
            // 5000L.
            qs["$filter"] = $"Timestamp gt {timestamp}L";
            var response = await RetryableRequest<ODataResponse<ODataResults<Deleted>>>($"{Division}/sync/Deleted?{qs}").ConfigureAwait(false);
            return response.D.Results;
        }
        /// <summary>
        /// Picks the sync endpoint by creating a throwaway T and matching its type; only Account
        /// and Contact are handled, and any other type throws before a request is made. The $select
        /// list names every public instance property of T, so a property added to either class is
        /// requested as well.
        /// </summary>
        internal async Task<T[]> Sync<T>(long timestamp) where T : Entity, new()
        {
            string type;
            var x = new T();
            switch (x)
            {
                case Account _:
                    type = "CRM/Accounts";
                    break;
                case Contact _:
                    type = "CRM/Contacts";
                    break;
                default:
                    throw new NotSupportedException("Unsupported entity type");
            }
            var qs = HttpUtility.ParseQueryString("");
            qs["$filter"] = $"Timestamp gt {timestamp}L";
            qs["$select"] = string.Join(",", GetEntityFields(x.GetType()));
            var response = await RetryableRequest<ODataResponse<ODataResults<T>>>($"{Division}/sync/{type}?{qs}").ConfigureAwait(false);
            return response.D.Results;
        }
        private static string[] GetEntityFields(Type entityType)
        {
            // Inherited public instance properties are included, not just those declared on the
            // type itself.
            return entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(pi => pi.Name).ToArray();
        }
        /// <summary>
        /// The caller's filter is used unchanged, and Timestamp is left out of $select. The call
        /// goes through GetForResultAs on the client instead of RetryableRequest, so Send's 429
        /// handling and error mapping do not run on this path.
        /// </summary>
        internal async Task<Account[]> AccountSearch(string filter)
        {
            var fields = from x in GetEntityFields(typeof(Account))
                         where !_accountSearchExcludeFields.Contains(x)
                         select x;
            var qs = HttpUtility.ParseQueryString("$select=" + string.Join(",", fields));
            qs["$filter"] = filter;
            var response = await _restClient.GetForResultAs<ODataResponse<ODataResults<Account>>>($"{Division}/CRM/Accounts?{qs}")
                .ConfigureAwait(false);
            return response.D.Results;
        }

        /// <summary>
        /// Queries any division-relative path with caller-supplied $select, $filter and $top. The d
        /// field is read as a plain array of JSON objects rather than a results wrapper, so each
        /// record keeps whatever fields the server returns.
        /// </summary>
        internal async Task<JObject[]> GetRelatedRecordsAsync(string path, string select, string filter, int top)
        {
            var qs = HttpUtility.ParseQueryString("");
            qs["$select"] = select;
            qs["$filter"] = filter;
            // ReSharper disable once ArrangeMethodOrOperatorBody
            qs["$top"] = top.ToString();
            var response = await _restClient.GetForResultAs<ODataResponse<JObject[]>>($"{Division}/{path}?{qs.XamarinSafeQueryToString()}").ConfigureAwait(false);
            return response.D;
        }

#endregion Tasks

#endregion Asynchronous processing
    }


    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedTypeParameter
    [JsonObject]
    public class ODataResults<T>
    {
        /// <summary>
        /// Maps the results array inside the envelope, as in {"d":{"results":[...]}}.
        /// </summary>
        [JsonProperty("results")]
        public T[] Results
        {
            get;
            set;
        }
    }

    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedTypeParameter
    [JsonObject]
    public class ODataResponse<T>
    {
        /// <summary>
        /// Maps the top-level d field; here T is a single entity, an ODataResults collection or a
        /// JObject array.
        /// </summary>
        [JsonProperty("d")]
        public T D
        {
            get;
            set;
        }
    }
}
