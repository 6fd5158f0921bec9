/*
 * Wraps a JSON HTTP API for searching contacts, creating contacts and logging calls, with requests
 * sent through the base client's GetAsync and PostAsync. The override turns an
 * HttpResponseException into a SurveyBookerException carrying the body's error.message, and
 * SearchAsync catches that type when the wrapped status is 404 and returns no matches.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Net.Http;

namespace CrmAddin.SurveyBooker.Api
{
    class SurveyBookerApiClient : BaseJsonApiClient
    {
        internal SurveyBookerApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        internal async Task<JObject[]> SearchAsync(string search, string searchBy)
        {
            try
            {
                // Parsing an empty string gives an empty collection whose ToString URL-encodes
                // each pair, so a search of "a b" is sent as search=a+b.
                var search_params = HttpUtility.ParseQueryString("");
                search_params["search"] = search;
                search_params["searchBy"] = searchBy;
                var result = await GetAsync<SurveyBookerCheckContactResult>($"checkContact?{search_params}").ConfigureAwait(false);
                // A null result or null Data both become an empty array.
                return result?.Data ?? new JObject[0];
            }
            catch (SurveyBookerException x) when (x.InnerException is HttpResponseException httpResponse
                && httpResponse.StatusCode == HttpStatusCode.NotFound)
            {
                return new JObject[0];
            }
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // A body that is not JSON makes Parse throw here; a missing error.message leaves the
            // exception message null.
            JObject jResponse = JObject.Parse(hrx.Content);

            apiException = new SurveyBookerException((string)jResponse.SelectToken("error.message"), hrx);
            return true;
        }

        internal async Task<JObject> CreateContactAsync(JObject contact)
        {
            var response = await PostAsync<JObject>("createContact", contact).ConfigureAwait(false);
            // A response without a data property yields null.
            return (JObject)response["data"];
        }

        internal async Task LogCallAsync(object call)
        {
            await PostAsync("postCallLog", call).ConfigureAwait(false);
        }
    }

    public class SurveyBookerCheckContactResult
    {
        public JObject[] Data { get; set; }
    }
}
