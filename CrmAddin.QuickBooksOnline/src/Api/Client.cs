/*
 * Sends GET and POST requests under /v3/company/{company id} through the inherited JSON client,
 * and turns each error response into an exception carrying the first fault message from the
 * response body.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.QuickBooksOnline.Api
{
    internal class Client : BaseJsonApiClient
    {
        private string _CompanyId;

        public Client(HttpClient httpClient, string CompanyId) : base(httpClient)
        {
            _CompanyId = CompanyId;
        }

        internal async Task<JObject> GetList(string resource)
        {
            return await GetAsync<JObject>($"/v3/company/{_CompanyId}/{resource}").ConfigureAwait(false);
        }

        internal async Task<JObject> Create(string entity, JObject data)
        {
            // Entity "Customer" posts to .../customer, and the created object is read back from
            // the response property "Customer", keeping the original casing.
            return (JObject)(await PostAsync<JObject>($"/v3/company/{_CompanyId}/{entity.ToLower()}", data).ConfigureAwait(false))[entity];
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out System.Exception apiException)
        {
            apiException = new System.Exception(
                (string)JObject.Parse(hrx.Content)["Fault"]["Error"][0]["Message"],
                hrx);
            return true;
        }
    }
}
