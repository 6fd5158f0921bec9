/*
 * Pipe command named "ShowView" whose payload names the view under the JSON key view.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
    public class ShowViewRequestDto : CommandDtoWithPayload<ShowViewRequestDto.PayloadDto>
    {
        public ShowViewRequestDto()
        : base("ShowView")
        { }

    public class PayloadDto
    {
        [JsonProperty("view")]
        public string View { get; set; }
    }
  }
}
