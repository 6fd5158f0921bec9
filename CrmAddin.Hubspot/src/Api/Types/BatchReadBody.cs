/*
 * Request body for a batch read, listing the properties to return and the Input ids to read.
 * JsonProperty lets Json.NET see these internal members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://developers.hubspot.com/docs/api/crm/search
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	internal class BatchReadBody
	{
		[JsonProperty]
		internal string[] Properties { get; set; }

		[JsonProperty]
		internal Input[] Inputs { get; set; }
	}
}
