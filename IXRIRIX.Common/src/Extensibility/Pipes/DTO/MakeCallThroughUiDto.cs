/*
 * Pipe command named "MakeCallThroughUi" whose payload is one url string.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class MakeCallThroughUiDto : CommandDtoWithPayload<MakeCallThroughUiDto.PayloadDto>
	{
		public MakeCallThroughUiDto()
			: base("MakeCallThroughUi")
		{ }

		public class PayloadDto
		{
			[JsonProperty("url")]
			public string Url { get; set; }
		}
	}
}
