/*
 * Body for creating an object; the JObject's keys and values are written as given, under the key
 * properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://developers.hubspot.com/docs/api/crm/objects#create-an-object
	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	public class CreateBody
	{
		public JObject Properties { get; set; }
	}
}
