/*
 * A single record id entry in a batch read's inputs array, serialized as id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	internal class Input
	{
		[JsonProperty]
		internal string Id { get; set; }
	}
}
