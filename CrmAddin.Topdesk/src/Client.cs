/*
 * Wraps a JSON HTTP client for a REST ticketing API. Plain reads and creates pass straight to the
 * base client. List reads build a query string for paging, field selection and a modification-date
 * filter. Avatar downloads decode a base64 image field, and incident lookups filter by caller and
 * trim the results locally.
 */
namespace CrmAddin.Topdesk
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web;
    using Newtonsoft.Json.Linq;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Networking;

    internal class Client : BaseJsonApiClient
    {
        internal Client(HttpClient httpClient) : base (httpClient)
        {
        }

        internal async Task<JObject> GetAsync(string resource)
        {
            JObject json = await base.GetAsync<JObject>(resource).ConfigureAwait(false);

            return json;
        }

        internal async Task<JObject> CreateEntityAsync(string entity, JObject data)
        {
            JObject created = await base.PostAsync<JObject>(entity, data).ConfigureAwait(false);
            return created;
        }

        internal async Task<JArray> GetListAsync(string resource,
            string[] fields = null, int pageNo = 0,
            int pageSize = 0, DateTime modifiedSince = default(DateTime))
        {
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            // Page numbers start at 1: start is (pageNo - 1) * pageSize, so pageNo 3 with pageSize
            // 50 gives start 100. A pageNo of 0 sends no paging parameters and ignores pageSize.
            if (pageNo != 0)
            {
                queryString["start"] = ((pageNo - 1) * pageSize).ToString(CultureInfo.InvariantCulture);
                queryString["page_size"] = pageSize.ToString(CultureInfo.InvariantCulture);
            }

            if (fields != null && fields.Length > 0)
            {
                queryString["$fields"] = string.Join(",", fields);
            }

            // The default DateTime means no date filter. The trailing Z is literal text; the value
            // is not converted to UTC before formatting.
            if (modifiedSince != default(DateTime))
                queryString["query"] = string.Format(CultureInfo.InvariantCulture, "modificationDate=ge={0:yyyy-MM-ddTHH:mm:ssZ}", modifiedSince);

            // The collection's ToString gives the URL-encoded pairs; with no parameters the URL
            // ends in a bare question mark.
            JArray responseModelsJson = await base.GetAsync<JArray>(string.Format("{0}?{1}", resource, queryString)).ConfigureAwait(false);
            return responseModelsJson;
        }

        internal async Task<RawImage> DownloadAvatarAsync(string entity, string id)
        {
            // Avatars are optional, so a missing image field, a failed request or invalid base64
            // all yield null.
            try
            {
                var json = await GetAsync($"avatars/{entity.ToLower()}/{id}").ConfigureAwait(false);

                if (json["image"] != null)
                {
                    return new RawImage(Convert.FromBase64String((string)json["image"]));
                }

                return null;
            }
            catch (Exception)
            {
                // we can gracefully fail, Avatar is nonfatal
                return null;
            }
        }

        internal async Task<JObject[]> GetIncidentsByEmailAddressAsync(string emailAddress, int maxCount)
        {
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            parameters["query"] = $"caller.email=={emailAddress}";

            var array = await base.GetAsync<JObject[]>($"incidents?{parameters}").ConfigureAwait(false);
            // The count limit applies only after the full response arrives; a maxCount above the
            // number of matches returns all of them, and zero returns none.
            JObject[] incidentsJson = array.Take(maxCount).ToArray();
            return incidentsJson;
        }

        internal async Task<JObject[]> GetIncidentsAsync(string requesterId, int maxCount)
        {
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            parameters["query"] = $"caller.id=={requesterId}";

            var array = await base.GetAsync<JObject[]>($"incidents?{parameters}").ConfigureAwait(false);
            JObject[] incidentsJson = array.Take(maxCount).ToArray();
            return incidentsJson;
        }
    }
}
