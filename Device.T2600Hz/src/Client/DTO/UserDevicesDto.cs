namespace Device.T2600Hz.Client.DTO;

using Newtonsoft.Json;

public class UserDevicesDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("device_type")]
    public string DeviceType { get; set; }
}
