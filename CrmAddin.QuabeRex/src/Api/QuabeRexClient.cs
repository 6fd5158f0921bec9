/*
 * Thin wrapper over BaseJsonApiClient that names the endpoints the record types call. It covers
 * relationship search, a relationship's related entities, fetch by path, and creating calls or
 * other entities. All paths are relative and each call returns parsed JSON.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.QuabeRex.Api
{
    internal class QuabeRexClient : BaseJsonApiClient
    {
        public QuabeRexClient(HttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// Posts the search object and expects a JSON array of relationship objects in reply.
        /// </summary>
        internal async Task<JArray> RelationshipSearch(JObject searchObj)
        {
            return await PostAsync<JArray>("relationships/search", searchObj).ConfigureAwait(false);
        }

        internal async Task<JArray> GetRelationshipRelated(string id, string entity)
        {
            // Example: id "12" and entity "contacts" request "relationships/12/contacts/".
            var result = await GetAsync<JObject>("relationships/" + id + "/" + entity + "/").ConfigureAwait(false);
            // Gives null when "items" is absent and throws InvalidCastException when it is not an
            // array.
            return (JArray)result["items"];
        }

        /// <summary>
        /// The search by Id passes the record id here unchanged as the path.
        /// </summary>
        internal async Task<JObject> Get(string url)
        {
            return await GetAsync<JObject>(url).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts a call object to the telephone_calls endpoint and returns the created object.
        /// </summary>
        internal async Task<JObject> CreateCall(JObject call)
        {
            return await PostAsync<JObject>("telephone_calls/", call).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as CreateCall, but the caller supplies the endpoint.
        /// </summary>
        internal async Task<JObject> CreateEntity(string endpoint, JObject call)
        {
            return await PostAsync<JObject>(endpoint, call).ConfigureAwait(false);
        }
    }

}
