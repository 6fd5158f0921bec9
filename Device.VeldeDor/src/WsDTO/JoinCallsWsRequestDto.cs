/*
 * Join request. Besides the inherited transport id and call, its params carry a second call under
 * the to_call key.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class JoinCallsWsRequestDto : BaseWsRequestDtoWithParams<JoinCallsWsRequestDto.ParamsDto>
    {
        public JoinCallsWsRequestDto()
        {
        }

        public class ParamsDto : BaseCallOpParamsDto
        {
            [JsonProperty("to_call")] public CallDto ToCall { get; set; }
        }
    }
}
