/*
 * Request whose params hold only an account id and an event name. Both are strings, sent under the
 * i_account and event keys.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class ParamsWsRequestDto : BaseWsRequestDtoWithParams<ParamsWsRequestDto.ParamsDto>
    {
        public ParamsWsRequestDto()
        {
        }

        public class ParamsDto
        {
            [JsonProperty("i_account")] public string IAccount { get; set; }
            [JsonProperty("event")] public string Event { get; set; }
        }
    }
}
