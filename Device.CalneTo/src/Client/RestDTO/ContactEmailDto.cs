using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ContactEmailDto
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
