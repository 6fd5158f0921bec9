/*
 * Wrapper for a JSON object whose calls_list key holds an array of CallInfoDto.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class RootCallListDto
    {
        [JsonProperty("calls_list")] public CallInfoDto[] CallsList { get; set; }
    }
}
