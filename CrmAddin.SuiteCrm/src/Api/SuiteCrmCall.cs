/*
 * Carries the fields of a call record. The snake_case naming strategy maps each property to its
 * SuiteCRM attribute name, for example DateStart to date_start and ParentType to parent_type.
 */
using Newtonsoft.Json;

namespace CrmAddin.SuiteCrm.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class SuiteCrmCall
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DateStart { get; set; }
        public int? DurationHours { get; set; }
        public int? DurationMinutes { get; set; }
        public string Status { get; set; }
        public string Direction { get; set; }
        public string ParentType { get; set; }
        public string ParentId { get; set; }
    }
}
