/*
 * Describes one call returned by the delete and simple-call endpoints, with its extension and
 * link.
 */
using Newtonsoft.Json;

namespace Device.FenreRix.Client.DTO
{
    public class PhoneCallDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("extension")]
        public string Extension { get; set; }

        [JsonProperty("link")]
        public LinkDto Link { get; set; }
    }
}
