/*
 * Request serialized to JSON to subscribe an account to a binding. It carries an action name, an
 * auth token and a request id, with the account id and the binding string nested under "data".
 */
namespace Device.T2600Hz.Client.WsDTO;

using Newtonsoft.Json;

public class SubscribeRequestDto
{
    [JsonProperty("action")]
    public string Action { get; set; }

    [JsonProperty("auth_token")]
    public string AuthToken { get; set; }

    [JsonProperty("request_id")]
    public string RequestId { get; set; }

    [JsonProperty("data")]
    public SubscribeRequestDataDto Data { get; set; }
}

public class SubscribeRequestDataDto
{
    [JsonProperty("account_id")]
    public string AccountId { get; set; }

    [JsonProperty("binding")]
    public string Binding { get; set; }
}
