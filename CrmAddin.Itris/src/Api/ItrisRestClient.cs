/*
 * Wraps a JSON HTTP client for the iTris API, offering reads, modified-since paging, entity
 * creation and attachment download. Each method builds a path relative to the constructor's base
 * address and delegates to the inherited GetAsync or PostAsync.
 */
namespace CrmAddin.Itris.Api
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Networking;

    /// <summary>
    /// Implements access to the iTris API.
    /// </summary>
    internal class ItrisRestClient : BaseJsonApiClient
    {
        public ItrisRestClient(HttpClient httpClient, string baseUrl) : base(httpClient)
        {
            // Setting BaseAddress on the supplied client lets every later call pass only a
            // relative endpoint path.
            HttpClient.BaseAddress = new Uri(baseUrl ?? "");
        }

        internal async Task<JObject> GetAsync(string entityEndPointAndId)
        {
            return await GetAsync<JObject>(entityEndPointAndId).ConfigureAwait(false);
        }

        internal async Task<JObject> ListAsyncModified(string entityEndPoint, DateTime modifiedOnFrom, int page)
        {
            // The timestamp uses the invariant culture so the query string is the same under any
            // locale.
            var path = $"{entityEndPoint}?page={page}&from={modifiedOnFrom.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture)}";
            return await GetAsync<JObject>(path).ConfigureAwait(false);
        }

        /// <summary>
        /// Use this instead of ListAsync when the endpoint's top-level response is a JSON array
        /// rather than an object.
        /// </summary>
        internal async Task<JArray> ListAryAsync(string path)
        {
            return await GetAsync<JArray>(path).ConfigureAwait(false);
        }

        internal async Task<JObject> ListAsync(string path)
        {
            return await GetAsync<JObject>(path).ConfigureAwait(false);
        }

        internal async Task<string> CreateEntity(string entity, JObject entityObj)
        {
            return await PostAsync<string>(entity, entityObj).ConfigureAwait(false);
        }

        internal async Task<RawImage> DownloadAttachment(string id)
        {
            try
            {
                // The body is read as a Base64 string and decoded into image bytes; invalid Base64
                // makes Convert throw FormatException.
                var attachment = await GetAsync<string>("attachment/" + id).ConfigureAwait(false);
                return new RawImage(Convert.FromBase64String(attachment));
            }
            catch
            {
                throw;
            }
        }
    }
}
