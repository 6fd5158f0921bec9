/*
 * Holds one page of a listing: the JSON objects from the response body and, when a Link header
 * marks a next page, that page's URL.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Freshdesk.Api
{
    class PaginatedResponse
    {
        internal string Link { get; private set; }
        internal IReadOnlyList<JObject> Objects { get; private set; }
        /// <summary>
        /// A shared instance with no objects and a null Link, returned when nothing should be
        /// requested.
        /// </summary>
        internal static PaginatedResponse Empty { get; } = new PaginatedResponse
        {
            Objects = new JObject[0]
        };

        /// <summary>
        /// Note: caller MUST dispose the response
        /// </summary>
        internal static async Task<PaginatedResponse> GetPaginatedResponseAsync(HttpResponseMessage response)
        {
            var result = new PaginatedResponse();
            if (response.Headers.TryGetValues("Link", out var linkHeader))
            {
                // E.g. a value <U>; rel="next" becomes U; if the header exists but no value ends
                // with that marker, First throws InvalidOperationException.
                result.Link = linkHeader.First(l => l.EndsWith(">; rel=\"next\"", StringComparison.Ordinal))
                                        .Substring(1) //in case of link: "<https://...github.io/hash.json>; rel=\"next\"", we only want to return the https://... part
                                        .StripSuffix(">; rel=\"next\"", StringComparison.OrdinalIgnoreCase);
            }

            var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The body must be a JSON array of objects.
            result.Objects = JsonConvert.DeserializeObject<JObject[]>(str);

            return result;
        }
    }
}
