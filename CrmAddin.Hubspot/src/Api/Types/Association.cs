/*
 * Holds one association entry from a HubSpot CRM response, with each property filled from its
 * camelCase JSON name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://developers.hubspot.com/docs/api/crm/associations#retrieve-record-associations
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class Association
	{
		public string FromObjectTypeId { get; set; }
		public string Name { get; set; }
		public string Id { get; set; }
		public string ToObjectTypeId { get; set; }
	}
}
