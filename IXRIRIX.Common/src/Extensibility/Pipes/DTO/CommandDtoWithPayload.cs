/*
 * Pipe command base adding a typed Payload serialized under the JSON key payload.
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensibility.Pipes.DTO
{
	public abstract class CommandDtoWithPayload<T> : CommandDto
	{
		[JsonProperty("payload")]
		public T Payload { get; set; }

		protected CommandDtoWithPayload(string cmd)
			: base(cmd)
		{ }
	}
}
