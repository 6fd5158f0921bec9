/*
 * General reply shape holding cseq, event and success, an error object, an untyped attachment and
 * a result. The result stays a JObject, so a caller can convert it to a typed DTO afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Device.VeldeDor.Client.WsDTO
{
    public class WsGenericResponseDto
    {
        [JsonProperty("attachment")] public object Attachment { get; set; }

        [JsonProperty("cseq")] public string Cseq { get; set; }

        [JsonProperty("event")] public string Event { get; set; }

        [JsonProperty("result")] public JObject Result { get; set; }

        /// <summary>
        /// Unlike SuccessDto, this field is optional and reads as 0 when the key is absent.
        /// </summary>
        [JsonProperty("success")] public int Success { get; set; }

        [JsonProperty("error")] public ErrorDto Error { get; set; }
    }
}
