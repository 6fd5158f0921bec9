/*
 * Identity of one call party, used for both caller and callee in CallInfoDto. The account,
 * centrex, display, extension and party ids are all kept as strings.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class CallerDto
    {
        [JsonProperty("account_id")] public string AccountId { get; set; }
        [JsonProperty("centrex_id")] public string CentrexId { get; set; }
        [JsonProperty("display_id")] public string DisplayId { get; set; }
        [JsonProperty("extension_id")] public string ExtensionId { get; set; }
        [JsonProperty("id")] public string Id { get; set; }
    }
}
