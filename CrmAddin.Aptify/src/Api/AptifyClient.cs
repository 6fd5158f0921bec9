/*
 * Wraps a shared HttpClient in the base JSON client and adds one call that passes a URL and a JSON
 * body to the base PostAsync, returning its string result.
 */
using CrmAddin.Common.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Aptify.Api
{
    internal class AptifyClient : BaseJsonApiClient
    {
        public AptifyClient(HttpClient httpClient) : base(httpClient)
        {
        }

        // Create entity
        internal async Task<string> CreateEntity(string url, JObject data)
        {
            // The response is read as a plain string; the caller treats an empty string as
            // success.
            return await PostAsync<string>(url, data).ConfigureAwait(false);
        }


    }
}
