/*
 * Holds the success flag and new record id read from a create call's result.
 */
using Newtonsoft.Json;

namespace CrmAddin.Gripp.Api
{
    [JsonObject]
    internal class CreateResult
    {
        [JsonProperty("success")]
        internal bool Success { get; set; }
        [JsonProperty("recordid")]
        internal int RecordId { get; set; }
    }
}
