/*
 * Request with bill, callee and caller id strings. Its params do not inherit BaseCallOpParamsDto,
 * so it sends no transport id or call.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class OriginateAdvancedCallWsRequestDto : BaseWsRequestDtoWithParams<OriginateAdvancedCallWsRequestDto.ParamsDto>
    {
        public OriginateAdvancedCallWsRequestDto()
        {
        }

        public class ParamsDto
        {
            [JsonProperty("bill_id")] public string BillId { get; set; }
            [JsonProperty("callee_id")] public string CalleeId { get; set; }
            [JsonProperty("caller_id")] public string CallerId { get; set; }
            /// <summary>
            /// Auto-pickup is the string "Y" rather than a bool, so it serializes as
            /// "callee_auto_pickup": "Y" unless replaced.
            /// </summary>
            [JsonProperty("callee_auto_pickup")] public string CalleeAutoPickup { get; set; } = "Y";
        }
    }
}
