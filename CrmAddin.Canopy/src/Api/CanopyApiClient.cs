/*
 * Wraps the JSON client base with three read calls on the public clients endpoint: fetch one
 * client by id, search clients by a single field, and list clients updated after a time. Each call
 * builds a URL under the shared API base and returns the parsed body as a raw JObject for callers
 * to read.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Canopy.Api
{
    internal class CanopyApiClient : BaseJsonApiClient
    {
        public CanopyApiClient(HttpClient httpClient)
            : base(httpClient)
        {
        }

        internal async Task<JObject> GetAsync(string id)
        {
            //   https://canopy.github.io/public-api/#view-client
            return await GetAsync<JObject>($"{CanopySettings.PublicApiBase}clients/{id}").ConfigureAwait(false);
        }

        internal async Task<JObject> SearchAsync(string query, string queryType, int pageSize, string nextCursor = "")
        {
            // An empty ParseQueryString result URL-encodes its pairs when turned to text, so the
            // values are escaped here; an empty next_cursor still appears as a key with no value.
            var queryString = HttpUtility.ParseQueryString("");
            queryString["q"] = query;
            queryString["query_field"] = queryType;
            queryString["next_cursor"] = nextCursor;
            queryString["limit"] = Convert.ToString(pageSize);

            return await GetAsync<JObject>($"{CanopySettings.PublicApiBase}clients/search?{queryString}").ConfigureAwait(false);
        }

        internal async Task<JObject> ListAsync(DateTime updatedAfter, int pageSize, string nextCursor = "")
        {
            var queryString = HttpUtility.ParseQueryString("");
            // The invariant culture keeps the separators fixed whatever the machine locale, with
            // millisecond precision.
            queryString["updated_at"] = updatedAfter.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
            queryString["next_cursor"] = nextCursor;
            queryString["limit"] = Convert.ToString(pageSize);

            return await GetAsync<JObject>($"{CanopySettings.PublicApiBase}clients?{queryString}").ConfigureAwait(false);
        }
    }
}
