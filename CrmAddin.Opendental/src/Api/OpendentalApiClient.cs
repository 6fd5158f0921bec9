using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Threading.TimeLimited;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common;
using System.Web;

namespace CrmAddin.Opendental.Api
{
    /// <summary>
    /// See https://opendental.com/site/apispecification.html
    /// </summary>
    internal class OpendentalApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// The HttpClient is supplied by the caller.
        /// </summary>
        public OpendentalApiClient(HttpClient httpClient) : base(httpClient) { }

        protected override HttpRequestMessage GetRequest(HttpMethod method, string uri, object content, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var request = new HttpRequestMessage(method, uri);

            // A null header list adds no headers.
            foreach (var kvp in headers ?? System.Linq.Enumerable.Empty<KeyValuePair<string, string>>())
            {
                request.Headers.Add(kvp.Key, kvp.Value);
            }

            var stringContent = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
            // A null body sends no content, so GETs carry no JSON.
            if (content != null)
            {
                request.Content = stringContent;
                // Clearing the charset sends a bare "application/json" content type.
                request.Content.Headers.ContentType.CharSet = string.Empty;
            }

            return request;
        }

        /// <summary>
        /// Fetches a record by type and id.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="recordId">The id.</param>
        public async Task<JObject> GetAsync(string entity, string recordId)
        {
            return await base.GetAsync<JObject>($"{entity}/{recordId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches a single page of records for 'entity' modified since 'modifiedSince'.
        /// </summary>
        /// <param name="entity">The name of the entity ('Account', 'Person', etc.).</param>
        /// <param name="pageNo">The 1-based page number to fetch.</param>
        /// <param name="pageSize">The page size (max).</param>
        /// <param name="modifiedSince">The DateTime to use to filter recently modified records.</param>
        public async Task<JArray> ListCursorAsync(string entity, int pageNo, int pageSize, DateTime modifiedSince)
        {
            // ParseQueryString on an empty string gives a collection whose ToString URL-encodes
            // the query.
            var dictionary = HttpUtility.ParseQueryString(string.Empty);
            // The timestamp is formatted without a zone, so the server reads it as given.
            dictionary["DateTStamp"] = modifiedSince.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // Example: pageSize 100 and pageNo 3 give Offset 200.
            dictionary["Offset"] = Convert.ToString((pageSize * (pageNo - 1)));
            dictionary["Limit"] = Convert.ToString(pageSize);

            return await base.GetAsync<JArray>($"{entity}?{dictionary}").ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches a single page of records for 'entity'.
        /// </summary>
        /// <param name="entity">The name of the entity ('Account', 'Person', etc.).</param>
        public async Task<JArray> ListAsync(string entity)
        {
            return await base.GetAsync<JArray>($"{entity}").ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches the records matching a search.
        /// </summary>
        /// <param name="entity">The entity together with its search query.</param>
        public async Task<JArray> SearchAsync(string entity)
        {
            // The caller builds the query string into 'entity'.
            return await base.GetAsync<JArray>($"{entity}").ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a record of type 'entity'.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="content">The record to create.</param>
        public async Task<JObject> CreateEntity(string entity, JObject content)
        {
            return await this.PostAsync<JObject>(entity, content).ConfigureAwait(false);
        }
    }
}
