/*
 * Models SubscribedEvents, whose parameters list the events as a single string that this code does
 * not split.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("SubscribedEvents")]
    public class SubscribedEventsNotificationDto : NotificationWithParametersDto<SubscribedEventsNotificationDto.ParametersDto>
    {
        public class ParametersDto
        {
            [JsonProperty("events")]
            public string Events { get; set; }
        }
    }
}
