/*
 * Pipe command named "CallAction" whose payload names the action, the target call id and a
 * destination, serialized as action, callId and destination.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class CallActionRequestDto : CommandDtoWithPayload<CallActionRequestDto.PayloadDto>
	{
		public CallActionRequestDto()
			: base("CallAction")
		{ }

		public class PayloadDto
		{
			[JsonProperty("action")]
			public CallAction CallAction { get; set; }

			[JsonProperty("callId")]
			public string CallId { get; set; }

			[JsonProperty("destination")]
			public string Destination { get; set; }
		}
	}
}
