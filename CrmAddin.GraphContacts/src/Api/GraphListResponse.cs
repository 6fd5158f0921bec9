/*
 * Holds one page of a Graph list reply: its items plus the next-page and delta links.
 */
using Newtonsoft.Json;

namespace CrmAddin.GraphContacts.Api
{
    public class GraphListResponse<T>
    {
        [JsonProperty("value")]
        public T[] Value { get; set; }

        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }

        [JsonProperty("@odata.deltaLink")]
        public string DeltaLink { get; set; }
    }
}
