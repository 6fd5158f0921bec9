/*
 * Summary view of a device as the JSON lists it: identity, owner, type, MAC address and an enabled
 * flag. ExtendedDeviceDto covers the fuller record with SIP and media settings.
 */
namespace Device.T2600Hz.Client.DTO;

using Newtonsoft.Json;

public class DeviceDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("enabled")]
    public bool Enabled { get; set; }

    /// <summary>
    /// Typed as object[], so each flag stays a raw JSON value.
    /// </summary>
    [JsonProperty("flags")]
    public object[] Flags { get; set; }

    [JsonProperty("features")]
    public string[] Features { get; set; }

    [JsonProperty("owner_id")]
    public string OwnerId { get; set; }

    [JsonProperty("device_type")]
    public string DeviceType { get; set; }

    [JsonProperty("mac_address")]
    public string MacAddress { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }
}
