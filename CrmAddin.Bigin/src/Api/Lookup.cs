using Newtonsoft.Json;

namespace CrmAddin.Bigin.Api
{
    // A reference to another record: {"name": ..., "id": ...}.
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Lookup
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
