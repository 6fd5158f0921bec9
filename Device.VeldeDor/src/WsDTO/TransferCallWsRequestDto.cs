/*
 * Transfer request. The inherited transport id and call pick the call, and Cld adds a string sent
 * under the cld key.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class TransferCallWsRequestDto : BaseWsRequestDtoWithParams<TransferCallWsRequestDto.ParamsDto>
    {
        public TransferCallWsRequestDto()
        {
        }

        public class ParamsDto : BaseCallOpParamsDto
        {
            [JsonProperty("cld")] public string Cld { get; set; }
        }
    }
}
