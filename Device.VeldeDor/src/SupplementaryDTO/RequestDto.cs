/*
 * Carries request settings under snake_case keys: session id, service URL, environment and account
 * as strings, plus a boolean flag that is written as false unless set.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.SupplementaryDTO
{
    public class RequestDto
    {
        [JsonProperty("session_id")] public string SessionId { get; set; }
        [JsonProperty("veldedor_url")] public string VeldeDorUrl { get; set; }
        [JsonProperty("environment")] public string Environment { get; set; }
        [JsonProperty("account")] public string Account { get; set; }
        [JsonProperty("include_orphaned")] public bool IncludeOrphaned { get; set; }
    }
}
