/*
 * Pipe command named "HookStateChanged" whose payload is one HookState value serialized under
 * hookState.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class HookStateChangedResponseDto : CommandDtoWithPayload<HookStateChangedResponseDto.PayloadDto>
	{
		public HookStateChangedResponseDto()
			: base("HookStateChanged")
		{ }

		public class PayloadDto
		{
			[JsonProperty("hookState")]
			public HookState HookState { get; set; }
		}
	}
}
