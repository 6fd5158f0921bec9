/*
 * Shapes the JSON returned when a login ticket is posted, so Newtonsoft.Json can read it. The
 * client keeps only Token and uses it to sign later requests.
 */
namespace Device.Telepo.Client.RestDTO
{
    using System;
    using Newtonsoft.Json;

    public class AuthenticateDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Parsed into a Uri, so a value that is not a valid URI makes deserialization fail.
        /// </summary>
        [JsonProperty("baseUrl")]
        public Uri BaseUrl { get; set; }

        [JsonProperty("allowedApis")]
        public string[] AllowedApis { get; set; }
    }
}
