/*
 * Describes recording settings that Newtonsoft.Json binds from JSON, with a nested password rule
 * object, and absent keys leave flags false, numbers zero and objects null.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class Recording
    {
        [JsonProperty("local_recording")]
        public bool LocalRecording { get; set; }

        [JsonProperty("cloud_recording")]
        public bool CloudRecording { get; set; }

        [JsonProperty("record_speaker_view")]
        public bool RecordSpeakerView { get; set; }

        [JsonProperty("record_gallery_view")]
        public bool RecordGalleryView { get; set; }

        [JsonProperty("record_audio_file")]
        public bool RecordAudioFile { get; set; }

        [JsonProperty("save_chat_text")]
        public bool SaveChatText { get; set; }

        [JsonProperty("show_timestamp")]
        public bool ShowTimestamp { get; set; }

        /// <summary>
        /// AutoRecording is a string mode, not a flag, and is stored without any check on its
        /// value.
        /// </summary>
        [JsonProperty("auto_recording")]
        public string AutoRecording { get; set; }

        /// <summary>
        /// This reuses the TollFreeAndFeeBasedTollCall type for the IP access control setting, so
        /// it takes whatever shape that class defines.
        /// </summary>
        [JsonProperty("ip_address_access_control")]
        public TollFreeAndFeeBasedTollCall IpAddressAccessControl { get; set; }


        [JsonProperty("host_delete_cloud_recording")]
        public bool HostDeleteCloudRecording { get; set; }

        [JsonProperty("recording_disclaimer")]
        public bool RecordingDisclaimer { get; set; }

        [JsonProperty("auto_delete_cmr")]
        public bool AutoDeleteCmr { get; set; }

        [JsonProperty("required_password_for_shared_cloud_recordings")]
        public bool RequiredPasswordForSharedCloudRecordings { get; set; }

        /// <summary>
        /// This is null when the payload lacks the object, even if
        /// RequiredPasswordForSharedCloudRecordings is true, so read both before applying a rule.
        /// </summary>
        [JsonProperty("recording_password_requirement")]
        public RecordingPasswordRequirement RecordingPasswordRequirement { get; set; }

    }

    public class RecordingPasswordRequirement
    {
        /// <summary>
        /// Length is a long read as given, with no range enforced, so it is zero when the key is
        /// absent.
        /// </summary>
        [JsonProperty("length")]
        public long Length { get; set; }

        [JsonProperty("have_letter")]
        public bool HaveLetter { get; set; }

        [JsonProperty("have_number")]
        public bool HaveNumber { get; set; }

        [JsonProperty("have_special_character")]
        public bool HaveSpecialCharacter { get; set; }

        [JsonProperty("only_allow_numeric")]
        public bool OnlyAllowNumeric { get; set; }
    }
}
