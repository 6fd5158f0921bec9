/*
 * An owner record read with camelCase names. JsonProperty lets Json.NET fill these internal
 * setters, which it would otherwise skip.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	internal class Owner
	{
		[JsonProperty]
		internal string FirstName { get; set; }
		[JsonProperty]
		internal string LastName { get; set; }
		[JsonProperty]
		internal string Id { get; set; }
	}
}
