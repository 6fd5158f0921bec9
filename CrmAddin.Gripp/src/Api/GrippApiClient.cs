/*
 * Sends JSON-RPC calls to the Gripp API through the base JSON client, always posting an array of
 * requests to the base address. PostRequestAsync wraps one method name and its positional params
 * in a request with id 0, takes the first response, and turns an error code into
 * GrippApiException. SearchAsync, CreateAsync and ListRelatedAsync build entity.get or
 * entity.create calls on top of it. PostRequestsAsync sends a batch and returns the raw responses,
 * leaving error checks to the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Gripp.Api
{
    internal class GrippApiClient : BaseJsonApiClient
    {
        internal GrippApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        internal async Task<JsonRpcResponse<T>[]> PostRequestsAsync<T>(JsonRpcRequest[] requests)
        {
            return await PostAsync<JsonRpcResponse<T>[]>("", requests).ConfigureAwait(false);
        }

        private async Task<T> PostRequestAsync<T>(string method, params object[] @params) where T : new()
        {
            var request = new JsonRpcRequest(0, method, @params);
            var response = await PostAsync<JsonRpcResponse<T>[]>("", new[] {request}).ConfigureAwait(false);
            // Only the first response is checked, matching the single request sent; if there is no
            // error message, the text falls back to Error plus the code.
            if (response[0].ErrorCode != null)
                throw new GrippApiException(response[0].ErrorCode.Value, response[0].Error ?? $"Error {response[0].ErrorCode}.");
            return response[0].Result;
        }

        internal async Task<ListResult> SearchAsync(string entity, int first, int max, string orderBy, params Filter[] filters)
        {
            // The params order for get is the filter array, then paging and sort options; a null
            // filters array is sent as an empty array.
            return await PostRequestAsync<ListResult>(entity + ".get", filters ?? Array.Empty<Filter>(), new Options(first, max, orderBy)).ConfigureAwait(false);
        }

        internal async Task<CreateResult> CreateAsync(string entity, JObject data)
        {
            return await PostRequestAsync<CreateResult>(entity + ".create", data).ConfigureAwait(false);
        }

        internal async Task<ListResult> ListRelatedAsync(string typeId, string filterField, int filterValue, int maxResults, string sortField)
        {
            // The field is prefixed with the entity: typeId offer and filterField company give the
            // condition offer.company equals filterValue.
            var filter = new Filter(typeId + "." + filterField, "equals", filterValue);
            // The sort field gets the same prefix, so startdate on project becomes
            // project.startdate; a null sortField stays null.
            var sortFieldEntityPrefixed = sortField != null ? typeId + "." + sortField : null;
            return await PostRequestAsync<ListResult>(typeId + ".get", new[] { filter }, new Options(0, maxResults, sortFieldEntityPrefixed)).ConfigureAwait(false);
        }
    }

    [Serializable]
    internal class GrippApiException : Exception
    {
        /// <summary>
        /// The numeric error code taken from the failed JSON-RPC response.
        /// </summary>
        public int Code { get; }

        public GrippApiException(int errorCode, string error) : base(error)
        {
            Code = errorCode;
        }

        protected GrippApiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
