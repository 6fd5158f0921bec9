/*
 * Serializes an id string as an object with one id property.
 */
using Newtonsoft.Json;

namespace CrmAddin.ZohoCrm
{
	[JsonObject]
	class ZohoId
	{
		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }
	}
}
