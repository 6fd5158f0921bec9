/*
 * Models the ApplicationData notification, whose parameters carry the numeric process_id.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("ApplicationData")]
    public class AppDataNotificationDto : NotificationWithParametersDto<AppDataNotificationDto.ParametersDto>
    {
        public class ParametersDto
        {
            [JsonProperty("process_id")]
            public long ProcessId { get; set; }
        }
    }
}
