/*
 * Holds a subsidiary's id and name; the JsonProperty attributes let Newtonsoft.Json serialize
 * these internal properties.
 */
using Newtonsoft.Json;

namespace CrmAddin.NetSuite
{
	[JsonObject]
	internal class SubsidiaryEntity
	{
		[JsonProperty]
		internal string Id { get; set; }

		[JsonProperty]
		internal string Name { get; set; }
	}
}
