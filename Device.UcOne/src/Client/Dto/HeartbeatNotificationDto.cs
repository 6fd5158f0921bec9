/*
 * Maps the lower-case heartbeat event to a notification with no parameters.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("heartbeat")]
    public class HeartbeatNotificationDto : NotificationDto
    {
        
    }
}
