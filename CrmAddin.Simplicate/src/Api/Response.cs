/*
 * Wraps one API reply: its payload, any error objects and metadata.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Simplicate.Api
{
	public class Response<T>
	{
		public T Data { get; set; }
		public JObject[] Errors { get; set; }
		public ResponseMetadata Metadata { get; set; }
	}
}
