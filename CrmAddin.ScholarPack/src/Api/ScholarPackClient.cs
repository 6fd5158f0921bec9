/*
 * Thin JSON client that fetches one page of a ScholarPack resource as a JObject.
 */
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common.Networking;

namespace CrmAddin.ScholarPack.Api
{
    internal class ScholarPackClient : BaseJsonApiClient
    {
        public ScholarPackClient(HttpClient httpClient)
            : base(httpClient)
        {
        }

        internal async Task<JObject> ListAsync(string Resource, int page, int pagesize)
        {
            // For example, ListAsync("staff", 2, 100) requests v1/staff?per_page=100&page=2.
            return await GetAsync<JObject>($"v1/{Resource}?per_page={pagesize}&page={page}").ConfigureAwait(false);
        }
    }
}
