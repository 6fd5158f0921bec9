/*
 * Points to a target record by its id, serialized with snake_case names.
 */
using Newtonsoft.Json;

namespace CrmAddin.Freshsales.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Target
    {
        public string Id { get; set; }
    }
}
