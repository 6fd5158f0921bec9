/*
 * An id/value pair. Value is serialized even when it is null or empty, through
 * DefaultValueHandling.Include.
 */
using Newtonsoft.Json;

namespace CrmAddin.Teamleader.Api
{
	public class IdValueTuple
	{
		public string Id { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
		public string Value { get; set; }
	}
}
