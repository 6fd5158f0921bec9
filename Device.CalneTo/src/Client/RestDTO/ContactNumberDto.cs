using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ContactNumberDto
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }
    }
}
