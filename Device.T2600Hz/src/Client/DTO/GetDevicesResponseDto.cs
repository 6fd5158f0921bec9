namespace Device.T2600Hz.Client.DTO;

using Newtonsoft.Json;

public class GetDevicesResponseDto
{
    [JsonProperty("auth_token")]
    public string AuthToken { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("data")]
    public DeviceDto[] Devices { get; set; }
}
