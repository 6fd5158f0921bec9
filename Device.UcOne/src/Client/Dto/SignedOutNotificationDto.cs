using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    /// <summary>
    /// Event without mapped parameters.
    /// </summary>
    [Common.NotificationEventName("SignedOut")]
    public class SignedOutNotificationDto : NotificationDto
    {
        
    }
}
