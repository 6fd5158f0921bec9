/*
 * Holds email reminder switches that Newtonsoft.Json reads from or writes to JSON, with each
 * property bound to a snake_case key by its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class EmailNotification
    {
        [JsonProperty("cloud_recording_available_reminder")]
        public bool CloudRecordingAvailableReminder { get; set; }

        [JsonProperty("jbh_reminder")]
        public bool JbhReminder { get; set; }

        [JsonProperty("cancel_meeting_reminder")]
        public bool CancelMeetingReminder { get; set; }

        [JsonProperty("alternative_host_reminder")]
        public bool AlternativeHostReminder { get; set; }

        [JsonProperty("schedule_for_reminder")]
        public bool ScheduleForReminder { get; set; }

        [JsonProperty("recording_available_reminder_schedulers")]
        public bool RecordingAvailableReminderSchedulers { get; set; }

        /// <summary>
        /// The property name follows the JSON key's spelling exactly, and changing the key string
        /// would stop this value from binding.
        /// </summary>
        [JsonProperty("recording_available_reminder_alternavite_hosts")]
        public bool RecordingAvailableReminderAlternaviteHosts { get; set; }
    }
}
