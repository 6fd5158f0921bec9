/*
 * Holds one link value read from the JSON "self" field.
 */
using Newtonsoft.Json;

namespace Device.FenreRix.Client.DTO
{
    public class LinkDto
    {
        [JsonProperty("self")]
        public string Self { get; set; }
    }
}
