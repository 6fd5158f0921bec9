/*
 * One page of contact search results. NextLink, read from "@odata.nextLink", addresses the next
 * page and is passed back as nextPage.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class SearchResponse
    {
        public JObject[] Value { get; set; }

        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("@odata.deltaLink")]
        public string DeltaLink { get; set; }
    }
}
