/*
 * Pipe command named "Test" whose payload time defaults to UTC now when the payload is
 * constructed.
 */
using Newtonsoft.Json;
using System;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class TestResponseDto : CommandDtoWithPayload<TestResponseDto.PayloadDto>
	{
		public TestResponseDto()
			: base("Test")
		{ }

		public class PayloadDto
		{
			[JsonProperty("time")]
			public DateTime Time { get; set; } = DateTime.UtcNow;
		}
	}
}
