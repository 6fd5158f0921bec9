/*
 * Thin JSON client for the Gorilla API that sends a bearer token on every request and resolves
 * paths against the API base.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal class GorillaRestClient : BaseJsonApiClient
    {
        internal GorillaRestClient(HttpClient http, string ApiKey, string apiBase) : base(http)
        {
            HttpClient.DefaultRequestHeaders.Add("Authorization","Bearer " + ApiKey);
            http.BaseAddress = new Uri(apiBase);
        }

        internal async Task<JObject> ListAsync(string path, int page, int pageSize)
        {
            // Paging goes in the query string: path "leads", page 2 and size 100 become
            // "leads?per_page=100&page=2", resolved against the base address.
            return await base.GetAsync<JObject>($"{path}?per_page={pageSize}&page={page}").ConfigureAwait(false);
        }

        internal async Task<JObject> CreateObject(string entity, JObject data)
        {
            return await base.PostAsync<JObject>(entity, data).ConfigureAwait(false);
        }
    }
}
