/*
 * Request for answering a call: it carries the inherited transport id and call, plus an answer
 * mode that stays "invite" unless another value is assigned.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class AnswerWsRequestDto : BaseWsRequestDtoWithParams<AnswerWsRequestDto.ParamsDto>
    {
        public AnswerWsRequestDto()
        {
        }

        public class ParamsDto : BaseCallOpParamsDto
        {
            [JsonProperty("callee_answer_mode")]
            public string CalleeAnswerMode { get; set; } = "invite";
        }
    }
}
