/*
 * Reply envelope for one activity: the activity itself plus single-record metadata.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class ActivityResponse
    {
        public Activity Activity { get; set; }
        public SingleMetaData Meta { get; set; }
    }
}
