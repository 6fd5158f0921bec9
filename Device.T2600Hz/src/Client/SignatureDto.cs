/*
 * Carries a signature description, its algorithm, secret and type, mapped from the JSON fields
 * algo, secret and type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Device.T2600Hz.Client
{
    public class SignatureDto
    {
        [JsonProperty("algo")]
        public string Algo { get; set; }

        [JsonProperty("secret")]
        public string Secret { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
