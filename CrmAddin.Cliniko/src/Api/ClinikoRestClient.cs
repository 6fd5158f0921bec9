/*
 * Talks to a versioned REST API through a shared HttpClient: the constructor sets the base address
 * and headers, ListAsync and CreateEntity build v1 paths for the inherited GET and POST helpers,
 * and two overrides turn failed responses into exceptions and 429 responses into retry delays.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Cliniko.Api {
    internal class ClinikoRestClient : BaseJsonApiClient {
        /// <summary>
        /// Mutates the passed HttpClient, so these settings reach every request it sends.
        /// </summary>
        public ClinikoRestClient(HttpClient httpClient, string baseUrl) : base(httpClient) {
            HttpClient.BaseAddress = new Uri(baseUrl ?? "");
            HttpClient.DefaultRequestHeaders.Add("User-Agent", "PostmanRuntime/7.30.0");
            HttpClient.DefaultRequestHeaders.Add("Accept", "*/*");
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException) {
            string errorMessage = "";
            // Each property of a 422 body's "errors" object adds one line, so
            // {"errors":{"email":"is invalid"}} gives "email is invalid"; both branches return
            // true, always wrapping the original exception.
            if (hrx.StatusCode == (HttpStatusCode)422) {
                foreach (var item in JObject.Parse(hrx.Content)["errors"]) {
                    var kvp = (JProperty)item;
                    errorMessage += $"{kvp.Name} {kvp.Value}" + Environment.NewLine;
                }
                apiException = new Exception(errorMessage, hrx);
                return true;
            }
            apiException = new Exception(hrx.Message, hrx);
            return true;
        }

        protected override bool TryGetRetryAfter(HttpResponseMessage response, out TimeSpan delay) {
            if ((HttpStatusCode)429 != response.StatusCode) {
                delay = TimeSpan.Zero;
                return false;
            }
            if (response.Headers.TryGetValues("X-RateLimit-Reset", out var XRateLimitReset)){
                // The reset is in Unix seconds and is measured against the response Date header,
                // or else the local UTC clock, so a reset 30 seconds after Date waits 30 seconds.
                var resetUnixTimecode = DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(XRateLimitReset.First()));
                var resetUtcTimecode = (DateTimeOffset)(resetUnixTimecode.UtcDateTime);
                delay = resetUtcTimecode - (response.Headers.Date?.ToUniversalTime() ?? DateTime.UtcNow);
                return true;
            }
            // Default to base
            return base.TryGetRetryAfter(response, out delay);
        }

        internal async Task<JObject> ListAsync(string Resource, int page, int pagesize) {
            // ListAsync("patients", 2, 50) requests v1/patients?per_page=50&page=2 under
            // BaseAddress.
            string bq = $"v1/{Resource}?per_page={pagesize}&page={page}";
            return await GetAsync<JObject>(bq).ConfigureAwait(false);
        }

        internal async Task<JObject> CreateEntity(string Entity, JObject data) {
            string bq = $"v1/{Entity}";
            return await PostAsync<JObject>(bq, data).ConfigureAwait(false);
        }
    }
}
