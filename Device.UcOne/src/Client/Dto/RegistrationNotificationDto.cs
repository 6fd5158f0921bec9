/*
 * Models the lower-case registration event, whose parameters carry a boolean accepted flag.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("registration")]
    public class RegistrationNotificationDto : NotificationWithParametersDto<RegistrationNotificationDto.ParametersDto>
    {
        public class ParametersDto
        {
            [JsonProperty("accepted")]
            public bool Accepted { get; set; }
        }
    }
}
