/*
 * Holds the phone settings of one user, as returned by ZoomClient.GetPhoneUserSettings. Country,
 * OutboundCaller, OutboundCallerId and VoiceMail describe the nested JSON objects and array
 * entries. They are declared at namespace level, so any code in Device.Zoom.Client.DTO can use
 * them directly.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public partial class PhoneUserSettingsDto
    {
        [JsonProperty("outbound_caller")]
        public OutboundCaller OutboundCaller { get; set; }

        /// <summary>
        /// AreaCode and ExtensionNumber are kept as strings, so leading zeros survive
        /// deserialization.
        /// </summary>
        [JsonProperty("area_code")]
        public string AreaCode { get; set; }

        /// <summary>
        /// Any nested object or array whose key is absent stays null.
        /// </summary>
        [JsonProperty("voice_mail")]
        public VoiceMail[] VoiceMail { get; set; }

        [JsonProperty("outbound_caller_ids")]
        public OutboundCallerId[] OutboundCallerIds { get; set; }

        [JsonProperty("country")]
        public Country Country { get; set; }

        [JsonProperty("extension_number")]
        public string ExtensionNumber { get; set; }
    }

    public partial class Country
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("country_code")]
        public string CountryCode { get; set; }
    }

    public partial class OutboundCaller
    {
        [JsonProperty("number")]
        public string Number { get; set; }
    }

    public partial class OutboundCallerId
    {
        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public partial class VoiceMail
    {
        /// <summary>
        /// Download and Delete read as false when their keys are absent.
        /// </summary>
        [JsonProperty("download")]
        public bool Download { get; set; }

        [JsonProperty("delete")]
        public bool Delete { get; set; }

        [JsonProperty("access_user_id")]
        public string AccessUserId { get; set; }
    }
}
