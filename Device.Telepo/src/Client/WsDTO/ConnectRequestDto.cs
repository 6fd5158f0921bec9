/*
 * Auth request sent by Connect, with PascalCase JSON keys. Username arrives as user@domain and
 * Type as "Auth".
 */
namespace Device.Telepo.Client.WsDTO
{
    using Newtonsoft.Json;

    public class ConnectRequestDto
    {
        /// <summary>
        /// Connect fills this with its server argument.
        /// </summary>
        [JsonProperty("Provider")]
        public string Provider { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }
    }
}
