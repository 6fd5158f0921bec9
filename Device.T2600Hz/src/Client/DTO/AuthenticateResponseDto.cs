/*
 * Describes the JSON reply to an authentication request so that Newtonsoft.Json can map it into
 * objects. The outer envelope carries the token and request metadata, and Data holds the account
 * details. The smaller classes below nest inside Data, down to the provisioner URL, the voicemail
 * transcription flags and the list of apps. Members missing from the JSON keep their C# defaults,
 * such as null, 0 or false.
 */
namespace Device.T2600Hz.Client.DTO;

using System;

using Newtonsoft.Json;

public class AuthenticateResponseDto
{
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

    /// <summary>
    /// SubscribeRequestDto sends a token under the same JSON name, auth_token.
    /// </summary>
    [JsonProperty("auth_token")]
    public string AuthToken { get; set; }

    /// <summary>
    /// Account details. AccountId here uses the same JSON name, account_id, as
    /// SubscribeRequestDataDto.AccountId.
    /// </summary>
    [JsonProperty("data")]
    public AuthenticateResponseData Data { get; set; }

    [JsonProperty("revision")]
    public string Revision { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }
}

public class AuthenticateResponseData
{
    [JsonProperty("owner_id")]
    public string OwnerId { get; set; }

    [JsonProperty("account_id")]
    public string AccountId { get; set; }

    [JsonProperty("ui_config")]
    public UiConfig UiConfig { get; set; }

    [JsonProperty("capabilities")]
    public Capabilities Capabilities { get; set; }

    [JsonProperty("is_master_account")]
    public bool IsMasterAccount { get; set; }

    [JsonProperty("is_reseller")]
    public bool IsReseller { get; set; }

    [JsonProperty("reseller_id")]
    public string ResellerId { get; set; }

    [JsonProperty("cluster_id")]
    public string ClusterId { get; set; }

    [JsonProperty("account_name")]
    public string AccountName { get; set; }

    [JsonProperty("language")]
    public string Language { get; set; }

    [JsonProperty("apps")]
    public App[] Apps { get; set; }
}

public class Capabilities
{
    [JsonProperty("voicemail")]
    public Voicemail Voicemail { get; set; }
}

public class Voicemail
{
    [JsonProperty("transcription")]
    public Transcription Transcription { get; set; }
}

public class Transcription
{
    [JsonProperty("default")]
    public bool Default { get; set; }

    [JsonProperty("available")]
    public bool Available { get; set; }
}

public class UiConfig
{
    [JsonProperty("api")]
    public Api Api { get; set; }
}

public class Api
{
    [JsonProperty("provisioner")]
    public Provisioner Provisioner { get; set; }
}

public class Provisioner
{
    /// <summary>
    /// Converted into a System.Uri instead of being kept as text.
    /// </summary>
    [JsonProperty("url")]
    public Uri Url { get; set; }
}

public class App
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("label")]
    public string Label { get; set; }

    /// <summary>
    /// With NullValueHandling.Ignore, a null ApiUrl is left out when the object is serialized. A
    /// JSON null is skipped when it is read, so the property keeps its current value.
    /// </summary>
    [JsonProperty("api_url", NullValueHandling = NullValueHandling.Ignore)]
    public string ApiUrl { get; set; }
}
