/*
 * Pairs a contact's display name with its internal number, both mapped from JSON as plain strings.
 */
namespace Device.T2600Hz.Client.DTO;

using Newtonsoft.Json;

public class ContactDto
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("internal_number")]
    public string InternalNumber { get; set; }
}
