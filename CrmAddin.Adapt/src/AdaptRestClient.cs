/*
 * Wraps a JSON REST API. It logs on to a domain with stored credentials and keeps the returned
 * session id as a default request header on the shared HttpClient. It then runs contact,
 * candidate, company and related-record lookups as GET requests. Every lookup goes through
 * GetWithRetryAsync, which logs on again and repeats the request once when a call fails with 401.
 * TryGetApiSpecificException turns error bodies into UserFriendlyException and keeps the HTTP
 * exception as the inner exception, which is what the retry filter inspects. Concurrent logons are
 * funnelled through one flag and one semaphore.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Adapt
{
    internal class AdaptRestClient : BaseJsonApiClient
    {
        /// <summary>
        /// Domain name placed in the logon path domains/{_domain}/logon.
        /// </summary>
        private readonly string _domain;
        /// <summary>
        /// Logon body built once in the constructor and posted again on every logon, including
        /// logons that follow a 401.
        /// </summary>
        private readonly JObject _authParams;
        /// <summary>
        /// 0 when no logon is running and 1 while one is; set through Interlocked.CompareExchange
        /// in LogOnAsync and read by waiters to decide whether to block.
        /// </summary>
        private volatile int _loggingOn;
        /// <summary>
        /// Semaphore with a count of one, held by the caller doing the logon; waiters take it and
        /// give it back at once just to wait for that logon to end.
        /// </summary>
        private readonly SemaphoreSlim _loggedOn = new SemaphoreSlim(1);

        internal AdaptRestClient(HttpClient http, string domain, string username, string password, string profile, string locale, int dateFormat, string timeZone, int timeFormat)
            : base(http)
        {
            _domain = domain;
            // The JSON field names differ from the parameters: username is sent as loginId,
            // dateFormat as dtFormat and timeFormat as tmFormat.
            _authParams = JObject.FromObject(new
            {
                loginId = username,
                password = password,
                profile = profile,
                locale = locale,
                dtFormat = dateFormat,
                timeZone = timeZone,
                tmFormat = timeFormat
            });
        }

        internal async Task LogOnAsync()
        {
            // Only the caller that wins the flag logs on, taking the semaphore once any waiter has
            // released it. The others wait for that logon instead of starting one of their own.
            if (Interlocked.CompareExchange(ref _loggingOn, 1, 0) != 0)
            {
                await WaitUntilLoggedOnAsync().ConfigureAwait(false);
                return;
            }
            await _loggedOn.WaitAsync().ConfigureAwait(false);

            try
            {
                // The old session id is removed first so the logon request goes out without it,
                // and the Add below does not append a second value to the header.
                if (HttpClient.DefaultRequestHeaders.Contains("x-adapt-sid"))
                    HttpClient.DefaultRequestHeaders.Remove("x-adapt-sid");
                // If the post throws, the finally block still clears the flag and releases the
                // semaphore, so a later call can try again.
                var authResponse = await HttpClient.PostJsonForResultAs<JObject>($"domains/{_domain}/logon", _authParams).ConfigureAwait(false);
                // The session id lives in the default headers, so every later request on this
                // HttpClient carries it.
                HttpClient.DefaultRequestHeaders.Add("x-adapt-sid", (string)authResponse["SID"]);
                Logger.Info($"Logged on to {_domain}.");
            }
            finally
            {
                // Cleared in finally so a failed logon does not leave the flag stuck at 1 for
                // later callers.
                _loggingOn = 0;
                _loggedOn.Release();
            }
        }

        private async Task WaitUntilLoggedOnAsync()
        {
            // Records whether the semaphore was taken, so the finally block releases only what
            // this call acquired.
            var semaphoreEntered = false;
            // If the flag has already dropped to 0, the logon is treated as finished and the
            // method returns without waiting.
            try
            {
                // Log on may have started on a different thread...
                if (1 == _loggingOn)
                {
                    // ...wait for it to finish...
                    Logger.Debug("Waiting for other thread to finish logging on...");
                    await _loggedOn.WaitAsync().ConfigureAwait(false);
                    semaphoreEntered = true;
                    Logger.Debug("Other thread finished logging on.");
                }
            }
            finally
            {
                // ...and then continue the current operation.
                if (semaphoreEntered)
                    _loggedOn.Release();
            }
        }

        /// <summary>
        /// Retries at most once: the second GetAsync sits outside the try, so a second 401 or any
        /// other failure reaches the caller.
        /// </summary>
        private async Task<T> GetWithRetryAsync<T>(string uri)
        {
            try
            {
                return await GetAsync<T>(uri).ConfigureAwait(false);
            }
            catch (UserFriendlyException ufex) when ((ufex.InnerException as HttpResponseException)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Try to log back on...
                Logger.Error($"API returned 401. Logging back on and retrying request. Error message: {ufex?.Message.OrDefaultIfNullOrEmpty("<none>")}");
                await LogOnAsync().ConfigureAwait(false);

                // ...and try again.
                return await GetAsync<T>(uri).ConfigureAwait(false);
            }
        }

        internal async Task<JObject[]> ListContactsAsync(string firstName, string lastName, string id, string emailAddress, string searchTel)
        {
            // ParseQueryString on an empty string gives an empty, writable collection, which is
            // used here as a query builder.
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            // Only non-empty filters are sent; firstName "Ann" with the rest empty gives a query
            // with firstName=Ann plus INCLUDE.
            if (!string.IsNullOrEmpty(firstName))
                parameters["firstName"] = firstName;
            if (!string.IsNullOrEmpty(lastName))
                parameters["lastName"] = lastName;
            if (!string.IsNullOrEmpty(id))
                parameters["contactId"] = id;
            if (!string.IsNullOrEmpty(emailAddress))
                parameters["email"] = emailAddress;
            if (!string.IsNullOrEmpty(searchTel))
                parameters["telephone"] = searchTel;
            parameters["INCLUDE"] = "ADDRESS,PERSON_GEN,CONT_GEN,EMAIL,TELEPHONE";
            var json = await GetWithRetryAsync<JObject>("v1/contacts?" + parameters.XamarinSafeQueryToString()).ConfigureAwait(false);
            // Returns an empty array, never null, when the response is null or has no contacts
            // property.
            return json?["contacts"]?.ToObject<JObject[]>() ?? Array.Empty<JObject>();
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Expects the error body to be a JSON object with an ERROR_MSG field; hrx is kept as
            // the inner exception so GetWithRetryAsync can read its status code.
            JObject json = JObject.Parse(hrx.Content);
            apiException = new UserFriendlyException(((string) json["ERROR_MSG"]).AddSuffix("."), hrx);
            // Reports a mapped exception whatever the status code.
            return true;
        }

        internal async Task<JObject[]> ListCandidatesAsync(string name, string id, string postcode, string emailAddress, string searchTel)
        {
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            // Same pattern as ListContactsAsync, but with the candidate parameter names and a
            // shorter INCLUDE list.
            if (!string.IsNullOrEmpty(name))
                parameters["Fullname"] = name;
            if (!string.IsNullOrEmpty(id))
                parameters["Pid"] = id;
            if (!string.IsNullOrEmpty(postcode))
                parameters["Pcode"] = postcode;
            if (!string.IsNullOrEmpty(emailAddress))
                parameters["Email"] = emailAddress;
            if (!string.IsNullOrEmpty(searchTel))
                parameters["Tel"] = searchTel;
            parameters["INCLUDE"] = "EMAIL,TELEPHONE,PERSON_GEN,ADDRESS";
            var json = await GetWithRetryAsync<JObject>("v1/candidates?" + parameters.XamarinSafeQueryToString()).ConfigureAwait(false);
            // Empty array when the response is null or lacks a candidates property.
            return json?["candidates"]?.ToObject<JObject[]>() ?? Array.Empty<JObject>();
        }

        internal async Task<JObject> GetCompanyAsync(string companyId)
        {
            // companyId is inserted into the path as given, without escaping.
            return await GetWithRetryAsync<JObject>($"v1/companies/{companyId}").ConfigureAwait(false);
        }

        internal async Task<JObject[]> GetRelatedAsync(string url)
        {
            var json = await GetWithRetryAsync<JObject>(url).ConfigureAwait(false);
            // Takes the value of the response's first property, whatever its name:
            // {"emails":[{...}]} yields that one-element array, and a null object or one with no
            // properties gives an empty array.
            return json?.Properties().FirstOrDefault()?.Value.ToObject<JObject[]>() ?? Array.Empty<JObject>();
        }
    }
}
