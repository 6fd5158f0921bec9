/*
 * ZoomWsClient deserializes every phone.* event in its map into this type, from ringing through
 * answered, connected, ended, missed and rejected. The object payload names the call and its
 * channel and describes both parties with the same ContactDto. The three timestamps are nullable,
 * so each one stays null when an event does not carry it, which lets one type hold every call
 * stage.
 */
using System;
using Newtonsoft.Json;

namespace Device.Zoom.Client.WsDTO
{
    public class PhoneEventDto : EventDto<PhoneEventDto.ObjectDto>
    {
        /// <summary>
        /// Used for both Caller and Callee; any field the event omits for a party stays null.
        /// </summary>
        public class ContactDto
        {
            [JsonProperty("extension_number")]
            public string ExtensionNumber { get; set; }
            
            [JsonProperty("phone_number")]
            public string PhoneNumber { get; set; }
            
            [JsonProperty("user_id")]
            public string UserId { get; set; }
            
            [JsonProperty("timezone")]
            public string Timezone { get; set; }
            
            [JsonProperty("device_type")]
            public string DeviceType { get; set; }
        }

        public class ObjectDto
        {
            [JsonProperty("call_id")]
            public string CallId { get; set; }
            
            [JsonProperty("channel_id")]
            public string ChannelId { get; set; }
            
            [JsonProperty("caller")]
            public ContactDto Caller { get; set; }
            
            [JsonProperty("callee")]
            public ContactDto Callee { get; set; }

            /// <summary>
            /// Nullable, so "not yet ringing/connected/ended" reads as null rather than as
            /// default(DateTimeOffset).
            /// </summary>
            [JsonProperty("ringing_start_time")]
            public DateTimeOffset? RingingStartTime { get; set; }
            
            [JsonProperty("call_end_time")]
            public DateTimeOffset? CallEndTime { get; set; }
            
            [JsonProperty("connected_start_time")]
            public DateTimeOffset? ConnectedStartTime { get; set; }
            
            /// <summary>
            /// Kept as the raw string from the event.
            /// </summary>
            [JsonProperty("handup_result")]
            public string HandupResult { get; set; }
            
            [JsonProperty("sip_id")]
            public string SipId { get; set; }
        }
    }
}
