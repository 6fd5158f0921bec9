/*
 * Envelope for a call-record listing: its "data" array is mapped into Cdrs, one CdrDto per record.
 */
namespace Device.T2600Hz.Client.DTO;

using System;

using Newtonsoft.Json;

public class GetCdrsResponseDto
{
    /// <summary>
    /// The page size as the reply reports it; this type does not check it against Cdrs.Length.
    /// </summary>
    [JsonProperty("page_size")]
    public long PageSize { get; set; }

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
    public CdrDto[] Cdrs { get; set; }

    [JsonProperty("revision")]
    public string Revision { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }
}
