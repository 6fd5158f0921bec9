/*
 * Pipe command named "Calls" whose payload is an array of CallDto, each serialized with camel-case
 * keys for id, direction, call state, caller and called number and name, and call actions.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public class CallsResponseDto : CommandDtoWithPayload<CallsResponseDto.PayloadDto>
	{
		public CallsResponseDto()
			: base("Calls")
		{ }

		public class PayloadDto
		{
			[JsonProperty("calls")]
			public CallDto[] Calls { get; set; }
		}

		public class CallDto
		{
			[JsonProperty("id")]
			public string Id { get; set; }

			[JsonProperty("direction")]
			public CallDirection Direction { get; set; }

			[JsonProperty("callState")]
			public CallState CallState { get; set; }

			[JsonProperty("callerTel")]
			public string CallerTel { get; set; }

			[JsonProperty("callerName")]
			public string CallerName { get; set; }

			[JsonProperty("calledTel")]
			public string CalledTel { get; set; }

			[JsonProperty("calledName")]
			public string CalledName { get; set; }

			/// <summary>
			/// A single CallAction value, not an array, serialized under callActions.
			/// </summary>
			[JsonProperty("callActions")]
			public CallAction CallActions { get; set; }
		}
	}
}
