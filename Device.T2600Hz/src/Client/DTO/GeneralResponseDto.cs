/*
 * Envelope for replies whose "data" member is a single string. It shares the version, timestamp,
 * request id, token and status fields with the other response types.
 */
namespace Device.T2600Hz.Client.DTO;

using System;

using Newtonsoft.Json;

public class GeneralResponseDto
{
    [JsonProperty("version")]
    public string Version { get; set; }

    [JsonProperty("timestamp")]
    public DateTimeOffset Timestamp { get; set; }

    [JsonProperty("node")]
    public string Node { get; set; }

    [JsonProperty("request_id")]
    public string RequestId { get; set; }

    [JsonProperty("tokens")]
    public TokensDto Tokens { get; set; }

    [JsonProperty("auth_token")]
    public string AuthToken { get; set; }

    [JsonProperty("data")]
    public string Data { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }
}
