/*
 * Shape of a call event message from the WebSocket feed, deserialized by DaldevanWsClient using
 * camel-case JSON keys. It carries call and tenant identifiers, a type string, and the caller,
 * callee and participant list as ContactDto objects. It also holds parking-lot and
 * conference-invite flags and a timestamp. DtoExtensions reads Caller and Callee to decide whether
 * a call is normal and which direction it runs.
 */
using System;
using Newtonsoft.Json;

namespace Device.Daldevan.Client.WsDto
{
    public class CallDto
    {

        [JsonProperty("participants")]
        public ContactDto[] Participants { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("calledPhoneNumber")]
        public string CalledPhoneNumber { get; set; }

        [JsonProperty("relatedCallId")]
        public string RelatedCallId { get; set; }

        /// <summary>
        /// Callee and Caller may be null; IsNormalCall requires both to be present.
        /// </summary>
        [JsonProperty("callee")]
        public ContactDto Callee { get; set; }

        [JsonProperty("caller")]
        public ContactDto Caller { get; set; }

        [JsonProperty("instanceUserId")]
        public string InstanceUserId { get; set; }

        [JsonProperty("isFromParkingLot")]
        public bool IsFromParkingLot { get; set; }

        [JsonProperty("isConferenceInvite")]
        public bool IsConferenceInvite { get; set; }

        /// <summary>
        /// Parsed as a DateTimeOffset, so the offset in the JSON text is kept; a missing key leaves
        /// the default value.
        /// </summary>
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [JsonProperty("callId")]
        public string CallId { get; set; }

        [JsonProperty("tenantId")]
        public string TenantId { get; set; }

        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        /// <summary>
        /// The JSON key begins with a dollar sign, so it is mapped explicitly through this
        /// attribute.
        /// </summary>
        [JsonProperty("$src")]
        public string Src { get; set; }

        

        public class MediaStateDto
        {
            [JsonProperty("audio")]
            public string Audio { get; set; }
        }

        public class ContactDto
        {

            [JsonProperty("mediaState")]
            public MediaStateDto MediaState { get; set; }

            [JsonProperty("displayName")]
            public string DisplayName { get; set; }

            [JsonProperty("phoneNumber")]
            public string PhoneNumber { get; set; }

            [JsonProperty("role")]
            public string Role { get; set; }

            [JsonProperty("tenantId")]
            public string TenantId { get; set; }

            /// <summary>
            /// Compared with the owner contact's ForeignId, and for the caller with the current
            /// user ID, in DtoExtensions.
            /// </summary>
            [JsonProperty("userId")]
            public string UserId { get; set; }
        }
    }
}
