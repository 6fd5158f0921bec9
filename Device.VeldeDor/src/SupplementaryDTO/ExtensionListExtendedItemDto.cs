/*
 * Holds an extension list item together with account, subscriber and plain email strings, mapped
 * by Newtonsoft attributes to snake_case JSON keys for serializing or reading.
 */
using Device.VeldeDor.Client.RestDTO;
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.SupplementaryDTO
{
    public class ExtensionListExtendedItemDto
    {
        [JsonProperty("extension")] public ExtensionsListDto.ExtensionListItemDto Extension { get; set; }
        [JsonProperty("account_email")] public string AccountEmail { get; set; }
        [JsonProperty("subscriber_email")] public string SubscriberEmail { get; set; }
        [JsonProperty("email")] public string Email { get; set; }
    }
}
