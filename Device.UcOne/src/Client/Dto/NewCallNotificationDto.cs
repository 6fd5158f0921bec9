/*
 * NewCall reuses the same call parameters as the CallState notification.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("NewCall")]
    public class NewCallNotificationDto : NotificationWithParametersDto<CallParametersDto>
    {
        
    }
}
