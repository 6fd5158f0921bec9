/*
 * ZoomWsClient deserializes the user.presence_status_updated and user.signed_in events into this
 * type. Both events share one ObjectDto, so a field that a given event does not send stays null.
 * LoginType is nullable, so when it is absent it reads as null rather than 0.
 */
using System;
using Newtonsoft.Json;

namespace Device.Zoom.Client.WsDTO
{
    public class UserEventDto : EventDto<UserEventDto.ObjectDto>
    {
        public class ObjectDto
        {
            /// <summary>
            /// Not nullable, so a missing date_time leaves default(DateTimeOffset).
            /// </summary>
            [JsonProperty("date_time")]
            public DateTimeOffset DateTime { get; set; }
            
            [JsonProperty("email")]
            public string Email { get; set; }
            
            [JsonProperty("id")]
            public string Id { get; set; }
            
            [JsonProperty("login_type")]
            public int? LoginType { get; set; }
            
            [JsonProperty("client_type")]
            public string ClientType { get; set; }
            
            [JsonProperty("version")]
            public string Version { get; set; }
            
            [JsonProperty("presence_status")]
            public string PresenceStatus { get; set; }
        }
    }
}
