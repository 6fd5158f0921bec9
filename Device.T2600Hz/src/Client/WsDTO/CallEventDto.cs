/*
 * Maps a call event's JSON into one flat object, with the channel variables, SIP headers and
 * other-leg object held in the helper classes below. Absent strings stay null, absent numbers stay
 * 0 and absent flags stay false, so a missing value cannot be told apart from a sent default.
 * Event category and name, call ids and caller details all sit side by side at the top level.
 */
namespace Device.T2600Hz.Client.WsDTO;

using Newtonsoft.Json;

public class CallEventDto
{
    /// <summary>
    /// EventTimestamp and Timestamp are both longs with no unit stated. Nothing here converts them,
    /// so compare each only with values from the same field.
    /// </summary>
    [JsonProperty("event_timestamp")]
    public long EventTimestamp { get; set; }

    [JsonProperty("event_category")]
    public string EventCategory { get; set; }

    [JsonProperty("event_name")]
    public string EventName { get; set; }

    [JsonProperty("msg_id")]
    public string MsgId { get; set; }

    [JsonProperty("timestamp")]
    public long Timestamp { get; set; }

    [JsonProperty("call_id")]
    public string CallId { get; set; }

    /// <summary>
    /// ChannelCreatedTime is a string although the other times are longs. A JSON number is stored
    /// as its text.
    /// </summary>
    [JsonProperty("channel_created_time")]
    public string ChannelCreatedTime { get; set; }

    [JsonProperty("domain_name")]
    public string DomainName { get; set; }

    [JsonProperty("app_name")]
    public string AppName { get; set; }

    [JsonProperty("app_version")]
    public string AppVersion { get; set; }

    [JsonProperty("channel_endpoint_name")]
    public string ChannelEndpointName { get; set; }

    /// <summary>
    /// The direction, state and answer-state fields are free strings taken as sent, not enums, so
    /// any new value passes through unchanged.
    /// </summary>
    [JsonProperty("call_direction")]
    public string CallDirection { get; set; }

    [JsonProperty("channel_state")]
    public string ChannelState { get; set; }

    [JsonProperty("channel_call_state")]
    public string ChannelCallState { get; set; }

    [JsonProperty("channel_name")]
    public string ChannelName { get; set; }

    [JsonProperty("channel_answer_state")]
    public string ChannelAnswerState { get; set; }

    /// <summary>
    /// The caller and callee ID fields are separate strings, and any of them is null when the JSON
    /// omits it.
    /// </summary>
    [JsonProperty("caller_id_number")]
    public string CallerIdNumber { get; set; }

    [JsonProperty("caller_id_name")]
    public string CallerIdName { get; set; }

    [JsonProperty("caller_profile")]
    public string CallerProfile { get; set; }

    [JsonProperty("caller_context")]
    public string CallerContext { get; set; }

    [JsonProperty("caller_dialplan")]
    public string CallerDialplan { get; set; }

    [JsonProperty("callee_id_number")]
    public string CalleeIdNumber { get; set; }

    [JsonProperty("callee_id_name")]
    public string CalleeIdName { get; set; }

    [JsonProperty("from_tag")]
    public string FromTag { get; set; }

    [JsonProperty("presence_id")]
    public string PresenceId { get; set; }

    [JsonProperty("media_server")]
    public string MediaServer { get; set; }

    [JsonProperty("switch_hostname")]
    public string SwitchHostname { get; set; }

    [JsonProperty("switch_nodename")]
    public string SwitchNodename { get; set; }

    [JsonProperty("switch_url")]
    public string SwitchUrl { get; set; }

    [JsonProperty("switch_uri")]
    public string SwitchUri { get; set; }

    /// <summary>
    /// The other_leg_* strings describe the other leg in flat form, alongside the OtherLeg object
    /// below.
    /// </summary>
    [JsonProperty("other_leg_direction")]
    public string OtherLegDirection { get; set; }

    [JsonProperty("other_leg_caller_id_name")]
    public string OtherLegCallerIdName { get; set; }

    [JsonProperty("other_leg_caller_id_number")]
    public string OtherLegCallerIdNumber { get; set; }

    [JsonProperty("other_leg_destination_number")]
    public string OtherLegDestinationNumber { get; set; }

    [JsonProperty("other_leg_call_id")]
    public string OtherLegCallId { get; set; }

    /// <summary>
    /// OtherLeg has no members, so the nested other_leg object is read only into an empty instance
    /// and its contents are dropped.
    /// </summary>
    [JsonProperty("other_leg")]
    public OtherLeg OtherLeg { get; set; }

    [JsonProperty("user_agent")]
    public string UserAgent { get; set; }

    /// <summary>
    /// Nested object of account and authorization values; null when the event has none.
    /// </summary>
    [JsonProperty("custom_channel_vars")]
    public CustomChannelVars CustomChannelVars { get; set; }

    [JsonProperty("custom_sip_headers")]
    public CustomSipHeaders CustomSipHeaders { get; set; }

    [JsonProperty("request")]
    public string Request { get; set; }

    [JsonProperty("to")]
    public string To { get; set; }

    /// <summary>
    /// To, to_uri, from and from_uri each map to their own string, and nothing here derives one
    /// from another.
    /// </summary>
    [JsonProperty("to_uri")]
    public string ToUri { get; set; }

    [JsonProperty("from")]
    public string From { get; set; }

    [JsonProperty("from_uri")]
    public string FromUri { get; set; }

    [JsonProperty("caller_destination_number")]
    public string CallerDestinationNumber { get; set; }

    [JsonProperty("to_did")]
    public string ToDid { get; set; }

    [JsonProperty("destination_number")]
    public string DestinationNumber { get; set; }

    [JsonProperty("server_id")]
    public string ServerId { get; set; }
}

/// <summary>
/// Channel variables attached to the event. Its bools turn false when a key is missing, so a
/// missing privacy flag reads the same as false.
/// </summary>
public class CustomChannelVars
{
    [JsonProperty("account_id")]
    public string AccountId { get; set; }

    [JsonProperty("account_name")]
    public string AccountName { get; set; }

    [JsonProperty("account_realm")]
    public string AccountRealm { get; set; }

    [JsonProperty("application_name")]
    public string ApplicationName { get; set; }

    [JsonProperty("application_node")]
    public string ApplicationNode { get; set; }

    [JsonProperty("authorizing_id")]
    public string AuthorizingId { get; set; }

    [JsonProperty("authorizing_type")]
    public string AuthorizingType { get; set; }

    [JsonProperty("bridge_id")]
    public string BridgeId { get; set; }

    [JsonProperty("caller_privacy_name")]
    public bool CallerPrivacyName { get; set; }

    [JsonProperty("caller_privacy_number")]
    public bool CallerPrivacyNumber { get; set; }

    [JsonProperty("channel_authorized")]
    public bool ChannelAuthorized { get; set; }

    /// <summary>
    /// Filled from the JSON key "ecallmgr_code". Renaming the property does not change the key;
    /// changing the attribute does.
    /// </summary>
    [JsonProperty("ecallmgr_code")]
    public string EcallmgrNode { get; set; }

    [JsonProperty("fetch_id")]
    public string FetchId { get; set; }

    [JsonProperty("global_resource")]
    public bool GlobalResource { get; set; }

    [JsonProperty("owner_id")]
    public string OwnerId { get; set; }

    [JsonProperty("realm")]
    public string Realm { get; set; }

    [JsonProperty("register_overwrite_notify")]
    public bool RegisterOverwriteNotify { get; set; }

    [JsonProperty("suppress_unregister_notifications")]
    public bool SuppressUnregisterNotifications { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("reseller_id")]
    public string ResellerId { get; set; }

    [JsonProperty("call_interaction_id")]
    public string CallInteractionId { get; set; }

    /// <summary>
    /// Defaults to false when the key is missing.
    /// </summary>
    [JsonProperty("call_interaction_is_root")]
    public bool CallInteractionIsRoot { get; set; }

    [JsonProperty("presence_id")]
    public string PresenceId { get; set; }

    [JsonProperty("privacy_hide_number")]
    public bool PrivacyHideNumber { get; set; }

    [JsonProperty("privacy_hide_name")]
    public bool PrivacyHideName { get; set; }
}

/// <summary>
/// Three SIP header values from the event, each a string or null.
/// </summary>
public class CustomSipHeaders
{
    [JsonProperty("x_auth_ip")]
    public string XAuthIp { get; set; }

    [JsonProperty("x_kazoo_aor")]
    public string XKazooAor { get; set; }

    [JsonProperty("x_proxy_core_uuid")]
    public string XProxyCoreUuid { get; set; }
}

public class OtherLeg { }
