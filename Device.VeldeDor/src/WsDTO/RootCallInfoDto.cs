/*
 * Wrapper for a JSON object whose call_info key holds one CallInfoDto.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class RootCallInfoDto
    {
        [JsonProperty("call_info")] public CallInfoDto CallInfo { get; set; }
    }
}
