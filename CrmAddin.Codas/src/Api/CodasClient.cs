/*
 * A thin JSON client for the contact API. The constructor fixes the base address. GetAsync fetches
 * one contact by a "type/id" path segment. SearchAsync posts a string of phone digits and asks for
 * at most ten matches.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Codas.Api
{
    internal class CodasClient : BaseJsonApiClient
    {
        public CodasClient(HttpClient httpClient, string baseUrl)
            : base(httpClient)
        {
            HttpClient.BaseAddress = new System.Uri(baseUrl ?? "");
        }


        internal async Task<JObject> GetAsync(string contactTypeAndid)
        {
            return await GetAsync<JObject>($"/api/galnotec/contact/{contactTypeAndid}").ConfigureAwait(false);
        }

        internal async Task<JArray> SearchAsync(string phoneNo)
        {
            return await PostAsync<JArray>("/api/galnotec/search?limit=10", phoneNo).ConfigureAwait(false);
        }
    }
}
