/*
 * Identifies a call by an id and a tag, both strings.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class CallDto
    {
        [JsonProperty("id")]
        public string CallId { get; set; }
        [JsonProperty("tag")]
        public string Tag { get; set; }
    }
}
