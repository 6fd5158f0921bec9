/*
 * Pipe command named "MakeCall" whose payload is the number to dial, serialized as tel.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class MakeCallRequestDto : CommandDtoWithPayload<MakeCallRequestDto.PayloadDto>
	{
		public MakeCallRequestDto()
			: base("MakeCall")
		{ }

		public class PayloadDto
		{
			[JsonProperty("tel")]
			public string Tel { get; set; }
		}
	}
}
