/*
 * Outer envelope whose notification object is resolved to a concrete type by the notification
 * converter.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    public class NotificationPacketDto
    {
        [JsonProperty("notification")]
        public NotificationDto Notification { get; set; }
    }
}
