/*
 * Abstract envelope fields inherited by the request types: a cseq string, auth info, and service
 * and method names. The generic subclass adds the params payload, and the response type carries a
 * cseq too.
 */
using Device.VeldeDor.Client.CommonDTO;
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public abstract class BaseWsRequestDto
    {
        protected BaseWsRequestDto()
        {
        }

        [JsonProperty("cseq")] public string Cseq { get; set; }
        [JsonProperty("auth_info")] public AuthInfoDto AuthInfo { get; set; }
        [JsonProperty("service")] public string Service { get; set; }
        [JsonProperty("method")] public string Method { get; set; }
    }
}
