using Newtonsoft.Json;

namespace CrmAddin.Freshsales.Api
{
    // The body of a filtered search; all rules must hold.
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class FilteredSearchBody
    {
        public FilterRule[] FilterRule { get; set; }
    }
}
