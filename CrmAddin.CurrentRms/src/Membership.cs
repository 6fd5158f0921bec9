/*
 * Maps a snake_case JSON membership record to its title, its department and the numeric owned_by
 * id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Membership
    {
        public string Title { get; set; }
        public string Department { get; set; }
        public long OwnedBy { get; set; }
    }
}
