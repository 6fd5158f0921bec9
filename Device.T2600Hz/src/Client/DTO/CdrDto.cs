/*
 * Holds one call detail record as Newtonsoft.Json maps it from JSON; GetCdrsResponseDto reads an
 * array of these from its "data" member. Most time and rate fields are kept as strings. Duration,
 * billing seconds and cost are longs, and the two ISO 8601 fields are parsed into DateTime.
 */
namespace Device.T2600Hz.Client.DTO;

using System;

using Newtonsoft.Json;


public class CdrDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("call_id")]
    public string CallId { get; set; }

    [JsonProperty("caller_id_number")]
    public string CallerIdNumber { get; set; }

    [JsonProperty("caller_id_name")]
    public string CallerIdName { get; set; }

    [JsonProperty("callee_id_number")]
    public string CalleeIdNumber { get; set; }

    [JsonProperty("callee_id_name")]
    public string CalleeIdName { get; set; }

    /// <summary>
    /// Both counts are whole seconds taken as received; nothing here derives one from the other.
    /// </summary>
    [JsonProperty("duration_seconds")]
    public long DurationSeconds { get; set; }

    [JsonProperty("billing_seconds")]
    public long BillingSeconds { get; set; }

    [JsonProperty("timestamp")]
    public string Timestamp { get; set; }

    [JsonProperty("hangup_cause")]
    public string HangupCause { get; set; }

    [JsonProperty("other_leg_call_id")]
    public string OtherLegCallId { get; set; }

    [JsonProperty("owner_id")]
    public string OwnerId { get; set; }

    [JsonProperty("to")]
    public string To { get; set; }

    [JsonProperty("from")]
    public string From { get; set; }

    [JsonProperty("direction")]
    public string Direction { get; set; }

    [JsonProperty("request")]
    public string Request { get; set; }

    [JsonProperty("authorizing_id")]
    public string AuthorizingId { get; set; }

    /// <summary>
    /// Cost is a long, and a missing cost reads as 0.
    /// </summary>
    [JsonProperty("cost")]
    public long Cost { get; set; }

    [JsonProperty("dialed_number")]
    public string DialedNumber { get; set; }

    [JsonProperty("calling_from")]
    public string CallingFrom { get; set; }

    [JsonProperty("datetime")]
    public string Datetime { get; set; }

    /// <summary>
    /// The Unix time fields are strings. A JSON number is stored as its text, so 1700000000 becomes
    /// "1700000000", and callers must parse it before doing arithmetic.
    /// </summary>
    [JsonProperty("unix_timestamp")]
    public string UnixTimestamp { get; set; }

    [JsonProperty("unix_timestamp_micro")]
    public string UnixTimestampMicro { get; set; }

    [JsonProperty("rfc_1036")]
    public string Rfc1036 { get; set; }

    /// <summary>
    /// Parsed into a DateTime by Newtonsoft.Json's date handling. A missing value leaves
    /// DateTime.MinValue.
    /// </summary>
    [JsonProperty("iso_8601")]
    public DateTime Iso8601 { get; set; }

    [JsonProperty("iso_8601_combined")]
    public DateTime Iso8601_Combined { get; set; }

    [JsonProperty("call_type")]
    public string CallType { get; set; }

    [JsonProperty("rate")]
    public string Rate { get; set; }

    [JsonProperty("rate_name")]
    public string RateName { get; set; }

    [JsonProperty("bridge_id")]
    public string BridgeId { get; set; }

    [JsonProperty("recording_url")]
    public string RecordingUrl { get; set; }

    /// <summary>
    /// The elements are typed object, so each recording stays in whatever form Newtonsoft.Json
    /// builds for it, such as a JObject for a JSON object.
    /// </summary>
    [JsonProperty("media_recordings")]
    public object[] MediaRecordings { get; set; }

    [JsonProperty("media_server")]
    public string MediaServer { get; set; }

    [JsonProperty("call_priority")]
    public string CallPriority { get; set; }

    [JsonProperty("interaction_id")]
    public string InteractionId { get; set; }
}
