/*
 * Wraps an HttpClient so that each call builds a relative resource path with query parameters and
 * returns the parsed JSON object from the inherited GetAsync<T>. Reads either fetch one record by
 * id, page through a resource with an optional page size and update-time filter, fetch records
 * linked to a patient, or search by contact details. Any parameter left unset is omitted from the
 * query.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using static IXRIRIX.Common.Extensions.NameValueCollectionExtensions;

namespace CrmAddin.ModMed.Api
{
    internal class ModMedApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// The base address and the key header are set on the HttpClient passed in, so every later
        /// request through that client carries them.
        /// </summary>
        internal ModMedApiClient(HttpClient apiClient, string baseApiUrl, string apiKey) : base(apiClient)
        {
            HttpClient.BaseAddress = new Uri(baseApiUrl);
            HttpClient.DefaultRequestHeaders.Add("X-Api-Key", apiKey);
        }

        /// <summary>
        /// Joins resource and id into a relative path resolved against the base address; for
        /// example, Patient and 42 give Patient/42.
        /// </summary>
        internal async Task<Newtonsoft.Json.Linq.JObject> GetAsync(string resource, string id)
        {
            return await GetAsync<Newtonsoft.Json.Linq.JObject>(resource + "/" + id).ConfigureAwait(false);
        }

        internal async Task<Newtonsoft.Json.Linq.JObject> ListAsync(string resource, int pageNumber, int pageCount, DateTime lastUpdatedSince)
        {
            var query = HttpUtility.ParseQueryString("");
            // A page number of zero, a count of zero or the default date means no filter, so that
            // parameter is omitted. With none set, the path ends in a bare question mark.
            if (pageCount != 0) query["_count"] = Convert.ToString(pageCount);
            if (pageNumber != 0) query["page"] = Convert.ToString(pageNumber);
            // The date is printed as given, with a literal Z and no conversion, so callers must
            // pass a UTC value. The ge prefix asks for records updated at or after that time.
            if (lastUpdatedSince != default) query["_lastUpdated"] = "ge" + lastUpdatedSince.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

            return await GetAsync<Newtonsoft.Json.Linq.JObject>($"{resource}?{query}").ConfigureAwait(false);
        }

        internal async Task<Newtonsoft.Json.Linq.JObject> GetRelatedDataAsync(string resource, DateTime lastUpdatedSince,string patientId)
        {
            var query = HttpUtility.ParseQueryString("");
            if (lastUpdatedSince != default) query["_lastUpdated"] = "ge" + lastUpdatedSince.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            // A null patient id leaves the query unfiltered by patient.
            if (patientId != null) query["patient"] = Convert.ToString(patientId);
            return await GetAsync<Newtonsoft.Json.Linq.JObject>($"{resource}?{query}").ConfigureAwait(false);
        }

        internal async Task<Newtonsoft.Json.Linq.JObject> SearchAsync(string resource, string phone=null, string givenName=null, string familyName = null, string postcode = null, string email = null)
        {
            var query = HttpUtility.ParseQueryString("");

            if (phone != null) query["phone"] = phone;
            if (givenName != null) query["given"] = givenName;
            if (familyName != null) query["family"] = familyName;
            if (postcode != null) query["address-postalcode"] = postcode;
            if (email != null) query["email"] = email;

            return await GetAsync<Newtonsoft.Json.Linq.JObject>(resource + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
        }
    }
}
