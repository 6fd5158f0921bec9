using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    /// <summary>
    /// Shared payload of NewCall and CallState events.
    /// </summary>
    public class CallParametersDto
    {
        /// <summary>
        /// Known values of State; the field is a plain string, so other values may arrive.
        /// </summary>
        public static class States
        {
            public const string Open = "open";
            public const string Closed = "closed";
            public const string Ringing = "ringing";
            public const string OnHold = "onhold";
        }

        /// <summary>
        /// Known values of Direction, kept as strings.
        /// </summary>
        public static class Directions
        {
            public const string Outgoing = "outgoing";
            public const string Incoming = "incoming";
        }

        /// <summary>
        /// call identifier
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Id of the contact object associated with this call
        /// </summary>
        [JsonProperty("contact_id")]
        public long ContactId { get; set; }

        /// <summary>
        /// Call direction: outgoing, incoming (for incoming call)
        /// </summary>
        [JsonProperty("direction")]
        public string Direction { get; set; }

        /// <summary>
        /// Call type: voice, video, mixed (if video channel is established in addition to already open voice connection)
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// state in which this call currently is at: open, closed, ringing, onhold (can be accompanied with specific menuitem properties like enabled etc.)
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }
    }

    /// <summary>
    /// Same payload as NewCall; sent as an existing call changes state.
    /// </summary>
    [Common.NotificationEventName("CallState")]
    public class CallStateNotificationDto : NotificationWithParametersDto<CallParametersDto>
    {

    }
}
