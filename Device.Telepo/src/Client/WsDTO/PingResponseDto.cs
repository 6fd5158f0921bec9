/*
 * Server ping. It is listed first in RegisteredResponses, and HandleResponse answers it with Pong.
 */
namespace Device.Telepo.Client.WsDTO
{
    using Newtonsoft.Json;

    public class PingResponseDto
    {
        [JsonProperty("ping")]
        public bool Ping { get; set; }
    }
}
