/*
 * Models Presence notifications: a contact id together with location, presence status and status
 * text.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("Presence")]
    public class PresenceNotificationDto : NotificationWithParametersDto<PresenceNotificationDto.ParametersDto>
    {
        /// <summary>
        /// Known PresenceStatus values to compare against. The field itself is a plain string, so
        /// other values can still arrive.
        /// </summary>
        public static class Statuses
        {
            public const string BusyInCall = "busyincall";
            public const string Online = "online";
        }

        public class ParametersDto
        {
            [JsonProperty("id")]
            public long Id { get; set; }
            
            [JsonProperty("Location")]
            public string Location { get; set; }
            
            [JsonProperty("PresenceStatus")]
            public string PresenceStatus { get; set; }
            
            [JsonProperty("StatusText")]
            public string StatusText { get; set; }
        }
    }
}
