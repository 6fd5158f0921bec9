/*
 * Models a paged JSON list response: each item wraps its raw record as a JObject, and the metadata
 * carries a count and the link to the next page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Zendesk.Sell.Api
{
    /// <summary>
    /// Snake-case naming maps NextPage to next_page, and likewise for every property in these
    /// classes.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CollectionResponse
    {
        public Item[] Items { get; set; }
        public CollectionMetadata Meta { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Item
    {
        public JObject Data { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CollectionMetadata
    {
        public long Count { get; set; }
        public CollectionLinks Links { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CollectionLinks
    {
        public string NextPage { get; set; }
    }
}
