/*
 * A note carrying only description text, serialized with snake_case names.
 */
using Newtonsoft.Json;

namespace CrmAddin.Freshsales.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Note
    {
        public string Description { get; set; }
    }
}
