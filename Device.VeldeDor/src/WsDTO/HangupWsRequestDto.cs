/*
 * Hangup request. Its params add nothing, so the inherited transport id and call alone identify
 * the call.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class HangupWsRequestDto : BaseWsRequestDtoWithParams<HangupWsRequestDto.ParamsDto>
    {
        public HangupWsRequestDto()
        {
        }

        public class ParamsDto : BaseCallOpParamsDto
        {
        }
    }
}
