using Newtonsoft.Json;

namespace CrmAddin.Freshsales.Api
{
    // One condition of a filtered search, e.g. {"attribute":"city","operator":"starts_with","value":["Lon"]}.
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class FilterRule
    {
        public string Attribute { get; set; }
        public string Operator { get; set; }
        public object Value { get; set; }
    }
}
