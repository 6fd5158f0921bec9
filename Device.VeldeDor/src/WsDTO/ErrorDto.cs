/*
 * Error payload of a response; the code and message are both strings.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class ErrorDto
    {
        [JsonProperty("code")] public string Code { get; set; }
        [JsonProperty("message")] public string Message { get; set; }
    }
}
