/*
 * Models in-meeting settings as one flat set of JSON-bound flags, plus nested objects for virtual
 * backgrounds, closed captioning and some webinar options. Newtonsoft.Json fills each property
 * from the key named in its attribute and builds the nested types the same way when their keys
 * hold objects. A key absent from the payload leaves a bool false, a long zero and a string, array
 * or nested object null, so callers must check nested members for null before reading them.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class InMeeting
    {
        [JsonProperty("e2e_encryption")]
        public bool E2EEncryption { get; set; }

        [JsonProperty("chat")]
        public bool Chat { get; set; }

        [JsonProperty("private_chat")]
        public bool PrivateChat { get; set; }

        [JsonProperty("auto_saving_chat")]
        public bool AutoSavingChat { get; set; }

        /// <summary>
        /// EntryExitChime is text, not a flag, so its value passes through as the string the
        /// payload holds.
        /// </summary>
        [JsonProperty("entry_exit_chime")]
        public string EntryExitChime { get; set; }

        [JsonProperty("record_play_voice")]
        public bool RecordPlayVoice { get; set; }

        [JsonProperty("file_transfer")]
        public bool FileTransfer { get; set; }

        [JsonProperty("feedback")]
        public bool Feedback { get; set; }

        [JsonProperty("co_host")]
        public bool CoHost { get; set; }

        [JsonProperty("polling")]
        public bool Polling { get; set; }

        [JsonProperty("attendee_on_hold")]
        public bool AttendeeOnHold { get; set; }

        [JsonProperty("show_meeting_control_toolbar")]
        public bool ShowMeetingControlToolbar { get; set; }

        [JsonProperty("annotation")]
        public bool Annotation { get; set; }

        [JsonProperty("remote_control")]
        public bool RemoteControl { get; set; }

        [JsonProperty("non_verbal_feedback")]
        public bool NonVerbalFeedback { get; set; }

        [JsonProperty("breakout_room")]
        public bool BreakoutRoom { get; set; }

        [JsonProperty("closed_caption")]
        public bool ClosedCaption { get; set; }

        [JsonProperty("remote_support")]
        public bool RemoteSupport { get; set; }

        [JsonProperty("far_end_camera_control")]
        public bool FarEndCameraControl { get; set; }

        [JsonProperty("group_hd")]
        public bool GroupHd { get; set; }

        [JsonProperty("virtual_background")]
        public bool VirtualBackground { get; set; }

        /// <summary>
        /// This is null when the payload has no virtual_background_settings object, and it is bound
        /// separately from the VirtualBackground flag above.
        /// </summary>
        [JsonProperty("virtual_background_settings")]
        public VirtualBackgroundSettings VirtualBackgroundSettings { get; set; }

        [JsonProperty("custom_data_center_regions")]
        public bool CustomDataCenterRegions { get; set; }

        [JsonProperty("screen_sharing")]
        public bool ScreenSharing { get; set; }

        [JsonProperty("attention_mode_focus_mode")]
        public bool AttentionModeFocusMode { get; set; }

        /// <summary>
        /// Both screen-sharing permission fields are strings, so their values are whatever the
        /// payload sends, and nothing here checks them.
        /// </summary>
        [JsonProperty("who_can_share_screen")]
        public string WhoCanShareScreen { get; set; }

        [JsonProperty("who_can_share_screen_when_someone_is_sharing")]
        public string WhoCanShareScreenWhenSomeoneIsSharing { get; set; }

        [JsonProperty("waiting_room")]
        public bool WaitingRoom { get; set; }

        [JsonProperty("allow_live_streaming")]
        public bool AllowLiveStreaming { get; set; }

        [JsonProperty("request_permission_to_unmute_participants")]
        public bool RequestPermissionToUnmuteParticipants { get; set; }

        [JsonProperty("meeting_reactions")]
        public bool MeetingReactions { get; set; }

        [JsonProperty("show_a_join_from_your_browser_link")]
        public bool ShowAJoinFromYourBrowserLink { get; set; }

        [JsonProperty("allow_participants_to_rename")]
        public bool AllowParticipantsToRename { get; set; }

        /// <summary>
        /// These two are numeric codes rather than flags, and the class stores the number without
        /// giving it any meaning.
        /// </summary>
        [JsonProperty("allow_participants_chat_with")]
        public long AllowParticipantsChatWith { get; set; }

        [JsonProperty("allow_users_save_chats")]
        public long AllowUsersSaveChats { get; set; }

        /// <summary>
        /// This nested object has its own enable flag and is null if the key is missing,
        /// independent of the ClosedCaption bool.
        /// </summary>
        [JsonProperty("closed_captioning")]
        public ClosedCaptioning ClosedCaptioning { get; set; }

        /// <summary>
        /// Tsp declares no members, so for both webinar settings only whether an object was present
        /// is kept, and any values inside it are dropped.
        /// </summary>
        [JsonProperty("webinar_live_streaming")]
        public Tsp WebinarLiveStreaming { get; set; }

        [JsonProperty("webinar_chat")]
        public Tsp WebinarChat { get; set; }

        [JsonProperty("slide_control")]
        public bool SlideControl { get; set; }

        [JsonProperty("meeting_survey")]
        public bool MeetingSurvey { get; set; }

        [JsonProperty("webinar_polling")]
        public TollFreeAndFeeBasedTollCall WebinarPolling { get; set; }
    }

    public class ClosedCaptioning
    {
        [JsonProperty("enable")]
        public bool Enable { get; set; }

        [JsonProperty("save_caption")]
        public bool SaveCaption { get; set; }
    }

    public class VirtualBackgroundSettings
    {
        [JsonProperty("enable")]
        public bool Enable { get; set; }

        [JsonProperty("allow_videos")]
        public bool AllowVideos { get; set; }

        [JsonProperty("allow_upload_custom")]
        public bool AllowUploadCustom { get; set; }

        /// <summary>
        /// This is null when files is absent, while an empty JSON array gives a zero-length array
        /// instead, so check for both.
        /// </summary>
        [JsonProperty("files")]
        public File[] Files { get; set; }
    }
    
    /// <summary>
    /// File here is this namespace's class, not System.IO.File, so code that imports both
    /// namespaces must qualify the name.
    /// </summary>
    public class File
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("is_default")]
        public bool IsDefault { get; set; }
    }

    public class Tsp
    {
    }
}
