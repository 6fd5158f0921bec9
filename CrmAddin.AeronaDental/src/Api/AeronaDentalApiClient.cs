/*
 * Calls the AeronaDental REST API over JSON with token authentication. Each request goes through
 * Get, which first checks whether the stored token is blank or past expiry and logs in if so. It
 * then sends the request with the auth header under an async lock shared with LoginAsync, so login
 * and requests never overlap. A 401 clears the token and retries once, which forces a fresh login.
 * The token is kept both in the settings object, where login saves it, and in the header
 * dictionary sent with each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Nito.AsyncEx;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.AeronaDental.Api
{
    internal class AeronaDentalApiClient : BaseJsonApiClient
    {
        private const string AuthHeaderName = "AERONA-AUTH-TOKEN";
        private readonly AeronaDentalSettings _settings;
        private readonly Dictionary<string, string> _authHeaders;
        /// <summary>
        /// Not re-entrant, which is why Get calls LoginAsync before taking the lock rather than
        /// inside it.
        /// </summary>
        private readonly AsyncLock _ready;

        // Adds a little awareness/semantics to the generic Json API client...
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Always returns true, so every HTTP error surfaces as an AeronaDentalException whose
            // Status comes from the wrapped response. The "message" field of a JSON body is used
            // when present; otherwise the wrapped exception's message is used.
            string message = null;
            try
            {
                message = (string)JObject.Parse(hrx.Content)["message"];
            }
            catch
            {
            }
            if (string.IsNullOrEmpty(message))
                message = hrx.Message;
            apiException = new AeronaDentalException(message.AddSuffix("."),
                hrx);
            return true;
        }

        internal AeronaDentalApiClient(AeronaDentalSettings settings, HttpClient http) : base(http)
        {
            _settings = settings;
            // A trailing slash matters because relative paths such as "login" and
            // "v1/patients/..." would otherwise replace the last segment of the base URI.
            http.BaseAddress = new Uri(settings.ApiUrl.AddSuffix("/"));
            _authHeaders = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(_settings.AuthToken))
                _authHeaders[AuthHeaderName] = _settings.AuthToken;
            _ready = new AsyncLock();
        }

        internal async Task LoginAsync()
        {
            using (await _ready.LockAsync().ConfigureAwait(false))
            {
                // The old header is dropped before posting, so a failed login leaves later
                // requests without any token header.
                _authHeaders.Clear();
                using (var json = new StringContent(JObject.FromObject(new
                {
                    username = _settings.Username,
                    password = _settings.Password,
                    companyPin = _settings.Pin
                }).ToString(), Encoding.UTF8, "application/json"))
                using (var response = await HttpClient.PostAsync("login", json).ConfigureAwait(false))
                {
                    // Initial login to retrieve new auth token...
                    if (response.Headers.TryGetValues(AuthHeaderName, out var hv) &&
                        hv.Any(v => !string.IsNullOrEmpty(v)))
                    {
                        // The first non-empty header value becomes the token; it is persisted only
                        // if the settings came from storage.
                        _settings.AuthToken = hv.First(v => !string.IsNullOrEmpty(v));
                        Logger.Info("New auth token retrieved: " + _settings.AuthToken.Truncate(5, true));

                        if (_settings.Storage != null)
                            await _settings.Save().ConfigureAwait(false);

                        _authHeaders[AuthHeaderName] = _settings.AuthToken;

                        return;
                    }

                    string body;
                    string message;
                    try
                    {
                        body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.Error("Login did not return auth token header. Response: " + body);
                        message = (string) JObject.Parse(body)["message"];
                    }
                    catch
                    {
                        // Reached when reading the body or parsing it as JSON fails; with no inner
                        // exception this carries Status 0, so Get will not treat it as a 401.
                        throw new AeronaDentalException("Error " + response.StatusCode, null);
                    }

                    // Status here is the login response's code. A 401 from a login started inside
                    // Get is caught there and tried once more with the token cleared, and a second
                    // 401 becomes the rate-limit message.
                    throw new AeronaDentalException(message,
                        new HttpResponseException(response.Headers, response.StatusCode, body));
                }
            }
        }

        internal async Task<AeronaDentalPatient> GetPatientByIdAsync(string id)
        {
            return await Get<AeronaDentalPatient>("v1/patients/" + id).ConfigureAwait(false);
        }

        internal async Task<JObject[]> PatientSearchAsync(AeronaDentalSearchParams searchParams)
        {
            return await Get<JObject[]>($"v1/patients/search?{searchParams}").ConfigureAwait(false);
        }

        internal async Task<KeyValuePair<long, string>[]> GetPracticesAsync()
        {
            return await Get<KeyValuePair<long, string>[]>("v1/key-value-list/practice").ConfigureAwait(false);
        }

        private async Task<T> Get<T>(string url, bool retry = true)
        {
            try
            {
                if (NewTokenRequired())
                {
                    await LoginAsync().ConfigureAwait(false);
                    // A 401 right after a fresh login is not retried, since a retry would only log
                    // in again.
                    retry = false;
                }

                using (await _ready.LockAsync().ConfigureAwait(false))
                {
                    return await GetAsync<T>(url, _authHeaders).ConfigureAwait(false);
                }
            }
            catch (AeronaDentalException ex) when (ex.Status == 401)
            {
                // Login ready/unlocked at this point...
                if (retry)
                {
                    Logger.Trace("API returned 401, resetting access token and retrying...");
                    // Clearing the token makes NewTokenRequired return true on the nested call, so
                    // the retry logs in first. Trace: a first 401 with retry true clears the
                    // token, then Get(url, false) logs in and resends, and a second 401 becomes
                    // the UserFriendlyException below.
                    _settings.AuthToken = null;
                    return await Get<T>(url, false).ConfigureAwait(false);
                }

                Logger.Trace("API returned 401 - we will not retry again. We are probably being rate-limited.");
                throw new UserFriendlyException("Aerona API may be rate-limiting your client. Wait a few minutes before trying again.", ex);
            }
        }

        private bool NewTokenRequired()
        {
            try
            {
                if (string.IsNullOrEmpty(_settings.AuthToken))
                {
                    Logger.Trace("New access token required because current one is blank.");
                    return true;
                }

                // The token's first dot-separated segment is read as Base64 JSON carrying an
                // "expires" value in Unix milliseconds.
                var segments = _settings.AuthToken.Split('.');
                var bytes = Convert.FromBase64String(segments[0]);
                var json = Encoding.UTF8.GetString(bytes);
                var jObj = JObject.Parse(json);
                var millis = (long) jObj["expires"];
                var expiryDate = DateTimeOffset.FromUnixTimeMilliseconds(millis);
                var difference = DateTimeOffset.UtcNow - expiryDate;
                var minLifetime = TimeSpan.FromMinutes(1);

                // True only once the current time is at least one minute past expiry: a token that
                // expired 30 seconds ago gives false, 90 seconds ago gives true, and a future
                // expiry gives a negative difference and false.
                var result = difference >= minLifetime;
                if (result)
                    Logger.Trace("New access token required because current one expired/s on " + expiryDate.ToString("R"));

                return result;
            }
            catch (Exception ex)
            {
                // Any failure to split, decode or parse the token is logged and treated as still
                // valid, which leaves an expired token to the 401 retry path in Get.
                Logger.Exception(ex);
                return false;
            }

            // Although we're sort of pre-empting the '401' API status response for an expired token
            // here - base 64'ing in the expiry date in an auth token is incredibly bad practice, IMHO.
            // So we still handle all expected API exception paths, etc.
        }
    }
}
