using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;

namespace CrmAddin.LorraVio.Api
{
    /// <summary>
    /// Thin wrapper that turns entity endpoints, ids and paging values into relative paths for the
    /// shared JSON client; every call resumes off the captured context.
    /// </summary>
    internal class LorraVioRestClient : BaseJsonApiClient
    {

        /// <summary>
        /// Creates an instance of a <see cref="LorraVioRestClient"/>.
        /// </summary>
        /// <param name="httpClient">An instance of <see cref="HttpClient"/> which this <see cref="LorraVioRestClient"/> will use to make HTTPs requests.</param>
        /// <param name="baseUrl">The url of the Crm Service this will access.</param>
        public LorraVioRestClient(HttpClient httpClient, string baseUrl) : base(httpClient)
        {
            // A null base url becomes an empty string, so the Uri constructor throws a format
            // error rather than a null argument error.
            HttpClient.BaseAddress = new Uri(baseUrl ?? "");
        }

        /// <summary>
        /// Gets jsonString for an entity
        /// </summary>
        /// <param name="entityEndPoint">end point of business service</param>
        /// <param name="id">id of entity</param>
        internal async Task<JObject> GetAsync(string entityEndPoint, string id)
        {
            // No escaping is done, so an id containing "/" or "?" changes the requested path.
            return await base.GetAsync<JObject>(entityEndPoint + "/" + id).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets entities based on paging and as of an ModifiedOnFrom Date
        /// </summary>
        /// <param name="entityEndPoint">end point of business service</param>
        /// <param name="modifiedOnFrom">DateTime format in yyyy-MM-ddTHH:mm:ss.fffZ</param>
        /// <param name="page">Request page</param>
        /// <param name="pagesize">Items in a page</param>
        internal async Task<JObject> ListAsync(string entityEndPoint, DateTime modifiedOnFrom, int page, int pagesize)
        {
            string actual = $"{entityEndPoint}?PageNumber={page}&PageSize={pagesize}";
            // DateTime.MinValue means no filter, so every modified record is listed.
            if (modifiedOnFrom != DateTime.MinValue)
            {
                // The literal Z is appended without converting to UTC, so callers must pass a UTC
                // value; 5 March 2024 14:03:07.250 becomes "2024-03-05T14:03:07.250Z".
                actual = actual + "&Filter.ModifiedOnFrom=" + modifiedOnFrom.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            }
            return await base.GetAsync<JObject>(actual).ConfigureAwait(false);
        }


        /// <summary>
        /// Search for entities
        /// </summary>
        /// <param name="entityEndPoint">end point of business service</param>
        internal async Task<JObject> ListAsync(string entityEndPoint)
        {
            return await base.GetAsync<JObject>(entityEndPoint).ConfigureAwait(false);
        }

        /// <summary>
        /// The path must already carry its query string; nothing is added.
        /// </summary>
        internal async Task<JObject> SearchAsync(string path)
        {
            return await base.GetAsync<JObject>(path).ConfigureAwait(false);

        }

        internal async Task<JObject> CreateEntity(string entity, JObject entityObj)
        {
            return await PostAsync<JObject>(entity, entityObj).ConfigureAwait(false);
        }

    }
}
