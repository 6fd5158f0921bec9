/*
 * Names one server by name, hostname and port. Port is an int, so an absent key yields 0.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class NdpServerDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("hostname")]
        public string Hostname { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }
    }
}
