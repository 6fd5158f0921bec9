using Newtonsoft.Json;

namespace CrmAddin.Pipedrive.Api
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    internal class Organization
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public bool ShouldSerializeId() => Id != 0;
    }
}
