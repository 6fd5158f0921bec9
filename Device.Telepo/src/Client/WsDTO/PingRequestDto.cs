/*
 * Reply to a server ping, sent by Pong. A new instance serializes as {"pong":true}.
 */
namespace Device.Telepo.Client.WsDTO
{
    using Newtonsoft.Json;

    public class PingRequestDto
    {
        [JsonProperty("pong")]
        public bool Pong { get; set; } = true;
    }
}
