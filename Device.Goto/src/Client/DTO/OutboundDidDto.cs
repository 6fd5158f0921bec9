/*
 * Holds one outbound DID record as a single flat class with no nested DTO types. Routing targets
 * appear both as raw values (TargetDid, TargetExtension) and as separate name and number fields;
 * the class keeps them side by side without checking that they agree. Untyped fields are declared
 * object and keep whatever JSON shape arrives.
 */
using Device.Goto.Client.Utils;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Extentions;

namespace Device.Goto.Client.DTO
{
    public class OutboundDidDto
    {
        [JsonProperty("jrn")]
        public string Jrn { get; set; }

        [JsonProperty("securedResourceIdentity")]
        public string SecuredResourceIdentity { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("callerId")]
        public object CallerId { get; set; }

        [JsonProperty("outboundRoutable")]
        public bool OutboundRoutable { get; set; }

        [JsonProperty("tollFree")]
        public bool TollFree { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("usePbxDefaultHoldMusicPlaylist")]
        public bool UsePbxDefaultHoldMusicPlaylist { get; set; }

        [JsonProperty("holdMusicPlaylist")]
        public object HoldMusicPlaylist { get; set; }

        /// <summary>
        /// The JSON key ends in upper-case ID while the property uses Id. The attribute keeps the
        /// exact spelling when writing, so it must not be changed to match the property.
        /// </summary>
        [JsonProperty("blockCallerID")]
        public bool BlockCallerId { get; set; }

        [JsonProperty("recordIncomingCalls")]
        public bool RecordIncomingCalls { get; set; }

        [JsonProperty("recordOutgoingCalls")]
        public bool RecordOutgoingCalls { get; set; }

        [JsonProperty("recordingAnnouncementIncoming")]
        public bool RecordingAnnouncementIncoming { get; set; }

        /// <summary>
        /// ToBeDeleted and ReadyToBeDeleted are independent bools. Nothing here derives one from
        /// the other, and both read as false when absent.
        /// </summary>
        [JsonProperty("toBeDeleted")]
        public bool ToBeDeleted { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// TargetDid is object while TargetExtension is string, so the two targets are read
        /// differently even though they sit together.
        /// </summary>
        [JsonProperty("targetDid")]
        public object TargetDid { get; set; }

        [JsonProperty("targetExtension")]
        public string TargetExtension { get; set; }

        [JsonProperty("didPermissions")]
        public object[] DidPermissions { get; set; }

        [JsonProperty("chatQueueId")]
        public object ChatQueueId { get; set; }

        [JsonProperty("billingGroup")]
        public object BillingGroup { get; set; }

        [JsonProperty("holdMusicPlaylistName")]
        public string HoldMusicPlaylistName { get; set; }

        [JsonProperty("targetDidName")]
        public string TargetDidName { get; set; }

        [JsonProperty("targetDidNumber")]
        public string TargetDidNumber { get; set; }

        [JsonProperty("targetExtensionName")]
        public string TargetExtensionName { get; set; }

        [JsonProperty("targetExtensionNumber")]
        public string TargetExtensionNumber { get; set; }

        [JsonProperty("sourcePeerName")]
        public string SourcePeerName { get; set; }

        /// <summary>
        /// SupportsSms and SupportsMms are separate flags, and neither implies the other in this
        /// class.
        /// </summary>
        [JsonProperty("supportsSms")]
        public bool SupportsSms { get; set; }

        [JsonProperty("supportsMms")]
        public bool SupportsMms { get; set; }

        [JsonProperty("billingGroupName")]
        public object BillingGroupName { get; set; }

        [JsonProperty("readyToBeDeleted")]
        public bool ReadyToBeDeleted { get; set; }

        [JsonProperty("autoReply")]
        public object AutoReply { get; set; }

        [JsonProperty("temporary")]
        public bool Temporary { get; set; }
    }
}
