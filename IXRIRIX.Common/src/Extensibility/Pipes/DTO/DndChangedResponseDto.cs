/*
 * Pipe command named "DndChanged" whose payload is a single bool serialized as isDnd.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class DndChangedResponseDto : CommandDtoWithPayload<DndChangedResponseDto.PayloadDto>
	{
		public DndChangedResponseDto()
			: base("DndChanged")
		{ }

		public class PayloadDto
		{
			[JsonProperty("isDnd")]
			public bool IsDnd { get; set; }
		}
	}
}
