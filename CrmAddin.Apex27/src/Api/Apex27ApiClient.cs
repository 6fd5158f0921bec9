/*
 * Thin Apex27 client over the shared JSON API base, which authenticates each request with an API
 * key header. It builds query strings for listing an entity, searching contacts by email or E.164
 * phone, fetching one contact and creating an entity. The override maps an HttpResponseException
 * to an Apex27ApiException whose inner exception is the original.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Apex27.Api
{
    internal class Apex27ApiClient : BaseJsonApiClient
    {
        internal Apex27ApiClient(HttpClient apiClient, string apiKey) : base(apiClient)
        {
            // Added to the HttpClient's default headers, so the key goes on every request sent
            // through that HttpClient.
            HttpClient.DefaultRequestHeaders.Add("X-Api-Key", apiKey);
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Always returns true. The message comes from the response body's message field.
            apiException = new Apex27ApiException(JsonConvert.DeserializeObject<ErrorResponse>(hrx.Content), hrx);
            return true;
        }

        /// <summary>
        /// A page of 0 and a default date leave those parameters out. The date is formatted in
        /// invariant culture with no time zone marker.
        /// </summary>
        internal async Task<JArray> ListAsync(string entityEndPoint, int pageNumber = 0, DateTime minDtsUpdated = default)
        {
            // An empty parsed collection whose ToString URL-encodes the values added to it.
            var qs = HttpUtility.ParseQueryString("");
            if (pageNumber != 0)
                qs["page"] = Convert.ToString(pageNumber);
            if (default != minDtsUpdated)
                qs["minDtsUpdated"] = minDtsUpdated.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            return await GetAsync<JArray>($"{entityEndPoint}?{qs}").ConfigureAwait(false);
        }

        /// <summary>
        /// Null email or phone and page 0 are left out of the query.
        /// </summary>
        internal async Task<JArray> SearchContactsAsync(string email, string e164, int page)
        {
            var qs = HttpUtility.ParseQueryString("");
            if (email != null)
                qs["email"] = Convert.ToString(email);
            if (e164 != null)
                qs["e164"] = Convert.ToString(e164);
            if (page != 0)
                qs["page"] = Convert.ToString(page);
            return await GetAsync<JArray>($"contacts?{qs}").ConfigureAwait(false);
        }

        internal async Task<JObject> GetContactAsync(string id)
        {
            return await GetAsync<JObject>($"contacts/{id}").ConfigureAwait(false);
        }

        internal async Task<JObject> CreateEntity(string Entity, JObject data)
        {
            return await PostAsync<JObject>($"{Entity}", data).ConfigureAwait(false);
        }
    }
}
