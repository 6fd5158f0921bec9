/*
 * Full device record mapped from JSON. It nests SIP credentials, media settings, per-category call
 * restrictions and several list objects in the helper classes below. Settings such as notification
 * suppression and queue exclusion are plain bools that default to false when absent.
 */
namespace Device.T2600Hz.Client.DTO;

using Newtonsoft.Json;

public class ExtendedDeviceDto
{
    [JsonProperty("ui_metadata")]
    public UiMetadata UiMetadata { get; set; }

    [JsonProperty("suppress_unregister_notifications")]
    public bool SuppressUnregisterNotifications { get; set; }

    [JsonProperty("sip")]
    public Sip Sip { get; set; }

    /// <summary>
    /// ContactList has no members. Whatever the "ringtones" object holds is dropped when it is
    /// read, and an instance is written back as an empty object. The same applies to music_on_hold
    /// and contact_list.
    /// </summary>
    [JsonProperty("ringtones")]
    public ContactList Ringtones { get; set; }

    [JsonProperty("register_overwrite_notify")]
    public bool RegisterOverwriteNotify { get; set; }

    [JsonProperty("owner_id")]
    public string OwnerId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("mwi_unsolicited_updates")]
    public bool MwiUnsolicitedUpdates { get; set; }

    [JsonProperty("music_on_hold")]
    public ContactList MusicOnHold { get; set; }

    [JsonProperty("media")]
    public Media Media { get; set; }

    [JsonProperty("ignore_completed_elsewhere")]
    public bool IgnoreCompletedElsewhere { get; set; }

    [JsonProperty("exclude_from_queues")]
    public bool ExcludeFromQueues { get; set; }

    [JsonProperty("enabled")]
    public bool Enabled { get; set; }

    [JsonProperty("device_type")]
    public string DeviceType { get; set; }

    [JsonProperty("contact_list")]
    public ContactList ContactList { get; set; }

    [JsonProperty("call_restriction")]
    public CallRestriction CallRestriction { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("_read_only")]
    public ReadOnly ReadOnly { get; set; }
}

/// <summary>
/// Each dialing category maps to the same one-field type, Caribbean, whose Action string holds the
/// setting for that category. A category missing from the JSON stays null.
/// </summary>
public class CallRestriction
{
    [JsonProperty("unknown")]
    public Caribbean Unknown { get; set; }

    [JsonProperty("tollfree_us")]
    public Caribbean TollfreeUs { get; set; }

    [JsonProperty("toll_us")]
    public Caribbean TollUs { get; set; }

    [JsonProperty("international")]
    public Caribbean International { get; set; }

    [JsonProperty("emergency")]
    public Caribbean Emergency { get; set; }

    [JsonProperty("did_us")]
    public Caribbean DidUs { get; set; }

    [JsonProperty("caribbean")]
    public Caribbean Caribbean { get; set; }
}

/// <summary>
/// Shared by every CallRestriction category, not only the caribbean one.
/// </summary>
public class Caribbean
{
    [JsonProperty("action")]
    public string Action { get; set; }
}

public class ContactList
{
}

public class Media
{
    [JsonProperty("webrtc")]
    public bool Webrtc { get; set; }

    /// <summary>
    /// Video reuses the Audio type because both carry only a codecs array.
    /// </summary>
    [JsonProperty("video")]
    public Audio Video { get; set; }

    [JsonProperty("encryption")]
    public Encryption Encryption { get; set; }

    [JsonProperty("audio")]
    public Audio Audio { get; set; }
}

public class Audio
{
    [JsonProperty("codecs")]
    public object[] Codecs { get; set; }
}

public class Encryption
{
    [JsonProperty("methods")]
    public object[] Methods { get; set; }

    [JsonProperty("enforce_security")]
    public bool EnforceSecurity { get; set; }
}

public class Sip
{
    [JsonProperty("username")]
    public string Username { get; set; }

    /// <summary>
    /// The password is held here as plain text and is written back as-is when the object is
    /// serialized.
    /// </summary>
    [JsonProperty("password")]
    public string Password { get; set; }

    [JsonProperty("method")]
    public string Method { get; set; }

    [JsonProperty("invite_format")]
    public string InviteFormat { get; set; }

    /// <summary>
    /// Registration expiry in whole seconds; 0 when missing.
    /// </summary>
    [JsonProperty("expire_seconds")]
    public long ExpireSeconds { get; set; }
}
