/*
 * Component entry for a report field, adding its mandatory flag and other snake_case-bound
 * attributes.
 */
using Newtonsoft.Json;

namespace CrmAddin.ZohoCreator.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class ZCField : ZCComponent
    {
        public bool Mandatory { get; set; }
        public bool LinkNameRequired { get; set; }
        public int Target { get; set; }
        public string DefaultCountry { get; set; }
    }
}
