/*
 * Holds a user's account settings, as returned by ZoomClient.GetUserSettings. Each JSON settings
 * section maps to its own class-typed property, and a section absent from the response leaves that
 * property null. AudioConferencing wraps a single toll-call switch, TollFreeAndFeeBasedTollCall.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public partial class UserSettingsDto
    {
        [JsonProperty("schedule_meeting")]
        public ScheduleMeeting ScheduleMeeting { get; set; }

        [JsonProperty("in_meeting")]
        public InMeeting InMeeting { get; set; }

        [JsonProperty("email_notification")]
        public EmailNotification EmailNotification { get; set; }

        [JsonProperty("recording")]
        public Recording Recording { get; set; }

        [JsonProperty("telephony")]
        public Telephony Telephony { get; set; }

        [JsonProperty("tsp")]
        public Tsp Tsp { get; set; }

        [JsonProperty("feature")]
        public Feature Feature { get; set; }

        [JsonProperty("integration")]
        public Integration Integration { get; set; }
        
        [JsonProperty("profile")]
        public Profile Profile { get; set; }

        /// <summary>
        /// Reaching Enable means going through two objects, so a missing audio_conferencing or
        /// toll_free_and_fee_based_toll_call key gives a null at either level.
        /// </summary>
        [JsonProperty("audio_conferencing")]
        public AudioConferencing AudioConferencing { get; set; }
    }

    public partial class AudioConferencing
    {
        [JsonProperty("toll_free_and_fee_based_toll_call")]
        public TollFreeAndFeeBasedTollCall TollFreeAndFeeBasedTollCall { get; set; }
    }

    public partial class TollFreeAndFeeBasedTollCall
    {
        /// <summary>
        /// Enable reads as false when the key is absent.
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable { get; set; }
    }
}
