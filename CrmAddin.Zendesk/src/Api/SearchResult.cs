/*
 * A search response page whose results are deserialized as user records, with paging fields
 * inherited.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class SearchResult : PagedResult
    {
        public IReadOnlyList<UserRecord> Results { get; set; }
    }
}
