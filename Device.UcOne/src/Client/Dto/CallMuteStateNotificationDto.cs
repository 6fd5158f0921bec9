/*
 * Maps CallMuteState to a notification with only its event name. The class is internal, but the
 * converter's assembly scan still registers it.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("CallMuteState")]
    // ReSharper disable once UnusedType.Global
    internal class CallMuteStateNotificationDto : NotificationDto
    {
        
    }
}
