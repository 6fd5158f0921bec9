/*
 * Thin wrapper over the JSON API client that builds GET paths with optional query strings and
 * posts new entities either as JSON or as form data.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.AlveNia.Api
{
    internal class AlveNiaClient : BaseJsonApiClient
    {
        public AlveNiaClient(HttpClient httpClient) : base(httpClient)
        {
        }

        internal async Task<JObject> ListAsync(string entity, string query)
        {
            // The path stays relative so it resolves against the client's base address; an empty
            // query adds no question mark.
            var url = entity;

            if (!string.IsNullOrEmpty(query))
                url += "?" + query;

            return await GetAsync<JObject>(url).ConfigureAwait(false);
        }

        internal async Task<JObject> CreateEntity(string entity, JObject data)
        {
            return await PostAsync<JObject>(entity, data).ConfigureAwait(false);
        }

        /// <summary>
        /// Form posts bypass the base class's JSON helpers: the body is read as a string and parsed
        /// on success, and for any other status it is logged and turned into a WebException.
        /// </summary>
        internal async Task<JObject> CreateEntity(string path, FormUrlEncodedContent content)
        {
            var result = await HttpClient.PostAsync(path, content).ConfigureAwait(false);
            string jsonResult = await result.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (result.IsSuccessStatusCode)
                return JObject.Parse(jsonResult);

            Logger.Error($"Failed to create entity - response : {jsonResult}");
            throw new WebException("Failed to create entity");
        }
    }
}
