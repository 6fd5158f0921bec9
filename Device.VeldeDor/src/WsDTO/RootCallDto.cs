/*
 * Wrapper for a JSON object whose call key holds one CallDto.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class RootCallDto
    {
        [JsonProperty("call")] public CallDto Call { get; set; }
    }
}
