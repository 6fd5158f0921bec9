/*
 * Models SessionCapabilities, whose parameters hold all capabilities in one string that is not
 * parsed here.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("SessionCapabilities")]
    public class SessionCapabilitiesNotificationDto : NotificationWithParametersDto<SessionCapabilitiesNotificationDto.ParametersDto>
    {
        public class ParametersDto
        {
            [JsonProperty("capabilities")]
            public string Capabilities { get; set; }
        }
    }
}
