/*
 * Display name, link name and numeric type of a Zoho Creator component, bound from snake_case
 * JSON.
 */
using Newtonsoft.Json;

namespace CrmAddin.ZohoCreator.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class ZCComponent
    {
        public string DisplayName { get; set; }
        public string LinkName { get; set; }
        public int Type { get; set; }
    }
}
