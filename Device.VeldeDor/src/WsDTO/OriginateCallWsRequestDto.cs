/*
 * Request whose params send Destination under the cld key, plus an account id under i_account.
 * Like the advanced variant, auto-pickup defaults to the string "Y".
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class OriginateCallWsRequestDto : BaseWsRequestDtoWithParams<OriginateCallWsRequestDto.ParamsDto>
    {
        public OriginateCallWsRequestDto()
        {
        }

        public class ParamsDto
        {
            [JsonProperty("cld")] public string Destination { get; set; }
            [JsonProperty("i_account")] public string IAccount { get; set; }
            [JsonProperty("callee_auto_pickup")] public string CalleeAutoPickup { get; set; } = "Y";
        }
    }
}
