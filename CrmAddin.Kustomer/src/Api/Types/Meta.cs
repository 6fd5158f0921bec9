/*
 * Holds paging and timing fields read from JSON, matched by camel-case names except the snake-case
 * "timed_out".
 */
using Newtonsoft.Json;

namespace CrmAddin.Kustomer.Api.Types
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Meta
    {
        public long PageSize { get; set; }
        public long Page { get; set; }
        public long Total { get; set; }
        public long TotalPages { get; set; }
        /// <summary>
        /// The explicit name wins over the camel-case strategy, which would otherwise expect
        /// "timedOut".
        /// </summary>
        [JsonProperty("timed_out")]
        public bool TimedOut { get; set; }
        public long Took { get; set; }
    }
}
