/*
 * Reply mapped from JSON that echoes an action and a request id along with a status. Its data
 * holds two string arrays, subscribed and subscriptions.
 */
namespace Device.T2600Hz.Client.WsDTO;

using Newtonsoft.Json;

/// <summary>
/// Internal, so only code in this assembly can name it, while its ResponseData type is public.
/// </summary>
internal class ResponseDto
{
    [JsonProperty("action")]
    public string Action { get; set; }

    [JsonProperty("request_id")]
    public string RequestId { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("data")]
    public ResponseData ResponseData { get; set; }
}

public class ResponseData
{
    [JsonProperty("subscribed")]
    public string[] Subscribed { get; set; }

    [JsonProperty("subscriptions")]
    public string[] Subscriptions { get; set; }
}
