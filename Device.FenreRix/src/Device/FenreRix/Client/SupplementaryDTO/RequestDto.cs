using Newtonsoft.Json;

namespace Device.FenreRix.Client.SupplementaryDTO
{
    public class RequestDto
    {

        [JsonProperty("client_token")]
        public string ClientToken { get; set; }
    
        [JsonProperty("fenrerix_url")]
        public string FenreRixUrl { get; set; }
    
        /// <summary>
        /// PartnerId is never set by FenreRixSupplementaryClient; it is serialized as null under the
        /// default settings.
        /// </summary>
        [JsonProperty("partner_id")]
        public string PartnerId { get; set; }
    }
}
