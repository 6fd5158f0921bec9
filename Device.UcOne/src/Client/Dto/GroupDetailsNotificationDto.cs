/*
 * Maps the GroupDetails event to a notification that carries no parameters.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("GroupDetails")]
    public class GroupDetailsNotificationDto : NotificationDto
    {
        
    }
}
