/*
 * Reads two permission flags whose JSON keys end in a question mark, which no naming strategy
 * produces, so explicit names are required.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    public class SingleMetaData
    {
        [JsonProperty("can_edit?")]
        public bool CanEdit { get; set; }
        [JsonProperty("can_destroy?")]
        public bool CanDestroy { get; set; }
    }
}
