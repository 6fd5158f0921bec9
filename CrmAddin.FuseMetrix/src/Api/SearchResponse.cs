/*
 * Holds the "matches" array of a lookup reply as raw JSON objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.FuseMetrix.Api
{
    public class SearchResponse
    {
        [JsonProperty("matches")]
        public JObject[] Matches { get; set; }
    }
}
