using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ContactAddressDto
    {
        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("county")]
        public string County { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }
    }
}
