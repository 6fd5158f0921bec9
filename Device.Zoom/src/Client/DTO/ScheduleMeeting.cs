/*
 * Models meeting scheduling defaults bound from JSON, including password rules for new, instant
 * and pmi meetings and a nested MeetingPasswordRequirement object. Newtonsoft.Json fills each
 * property by its key, and absent keys leave bools false, numbers zero and the strings and nested
 * object null.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class ScheduleMeeting
    {
        [JsonProperty("host_video")]
        public bool HostVideo { get; set; }

        [JsonProperty("participants_video")]
        public bool ParticipantsVideo { get; set; }

        /// <summary>
        /// AudioType is free text from the payload, and no set of values is enforced here.
        /// </summary>
        [JsonProperty("audio_type")]
        public string AudioType { get; set; }

        [JsonProperty("join_before_host")]
        public bool JoinBeforeHost { get; set; }

        [JsonProperty("personal_meeting")]
        public bool PersonalMeeting { get; set; }

        [JsonProperty("use_pmi_for_scheduled_meetings")]
        public bool UsePmiForScheduledMeetings { get; set; }

        [JsonProperty("use_pmi_for_instant_meetings")]
        public bool UsePmiForInstantMeetings { get; set; }

        [JsonProperty("force_pmi_jbh_password")]
        public bool ForcePmiJbhPassword { get; set; }

        [JsonProperty("require_password_for_scheduling_new_meetings")]
        public bool RequirePasswordForSchedulingNewMeetings { get; set; }

        [JsonProperty("require_password_for_instant_meetings")]
        public bool RequirePasswordForInstantMeetings { get; set; }

        /// <summary>
        /// Unlike the two bool password fields above it, this one is bound as a string, so its
        /// value is whatever text the payload carries.
        /// </summary>
        [JsonProperty("require_password_for_pmi_meetings")]
        public string RequirePasswordForPmiMeetings { get; set; }

        /// <summary>
        /// Holds the password text as received, and it is written back out if the object is
        /// serialized.
        /// </summary>
        [JsonProperty("pmi_password")]
        public string PmiPassword { get; set; }

        [JsonProperty("pstn_password_protected")]
        public bool PstnPasswordProtected { get; set; }

        [JsonProperty("mute_upon_entry")]
        public bool MuteUponEntry { get; set; }

        [JsonProperty("embed_password_in_join_link")]
        public bool EmbedPasswordInJoinLink { get; set; }

        [JsonProperty("meeting_password_requirement")]
        public MeetingPasswordRequirement MeetingPasswordRequirement { get; set; }
    }

    public class MeetingPasswordRequirement
    {
        [JsonProperty("length")]
        public long Length { get; set; }

        [JsonProperty("have_letter")]
        public bool HaveLetter { get; set; }

        [JsonProperty("have_number")]
        public bool HaveNumber { get; set; }

        [JsonProperty("have_special_character")]
        public bool HaveSpecialCharacter { get; set; }

        [JsonProperty("have_upper_and_lower_characters")]
        public bool HaveUpperAndLowerCharacters { get; set; }

        [JsonProperty("only_allow_numeric")]
        public bool OnlyAllowNumeric { get; set; }

        /// <summary>
        /// This long count is read as given, and it is zero both when the key is absent and when
        /// the payload sends zero.
        /// </summary>
        [JsonProperty("consecutive_characters_length")]
        public long ConsecutiveCharactersLength { get; set; }

        [JsonProperty("weak_enhance_detection")]
        public bool WeakEnhanceDetection { get; set; }
    }
}
