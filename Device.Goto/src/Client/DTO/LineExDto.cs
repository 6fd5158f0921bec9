/*
 * Describes one line record, with its settings, its dial plan, its voicemail box and the users
 * linked to it, as classes that Newtonsoft.Json reads and writes. LineExDto is the root. Its
 * DialPlan holds an array of RingStep, each with its own RingItem array, plus one FinalStep and
 * one UnavailableStep. VoicemailBox holds the mailbox options and Associations holds the per-user
 * link entries. Every class here has only auto-properties, so there is no logic, shared state or
 * call order, and each [JsonProperty] fixes the camelCase key used both for reading and for
 * writing.
 */
using System;
using Device.Goto.Client.Utils;
using Newtonsoft.Json;
using IXRIRIX.Common.Extentions;
using IXRIRIX.Common;

namespace Device.Goto.Client.DTO
{
    /// <summary>
    /// String and nested-object fields stay null when their key is absent, while bool and long
    /// fields fall back to false and 0. After reading, a missing flag therefore cannot be told
    /// apart from an explicit false.
    /// </summary>
    public class LineExDto
    {
        [JsonProperty("jrn")]
        public string Jrn { get; set; }

        [JsonProperty("securedResourceIdentity")]
        public string SecuredResourceIdentity { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("extensionNumber")]
        public string ExtensionNumber { get; set; }

        [JsonProperty("omitFromAutomaticDirectories")]
        public bool OmitFromAutomaticDirectories { get; set; }

        [JsonProperty("omittedFromAutoAttendants")]
        public bool OmittedFromAutoAttendants { get; set; }

        /// <summary>
        /// Typed object, so Newtonsoft stores a JSON object as a JObject, an array as a JArray and
        /// a scalar as a boxed value. Code using this or any other object-typed field here must
        /// check the runtime type first.
        /// </summary>
        [JsonProperty("directoryNameSoundClip")]
        public object DirectoryNameSoundClip { get; set; }

        [JsonProperty("language")]
        public object Language { get; set; }

        [JsonProperty("extensionRegion")]
        public object ExtensionRegion { get; set; }

        /// <summary>
        /// Both counts are non-nullable long: a JSON null in either key makes deserialization throw
        /// under default settings, while a missing key just gives 0.
        /// </summary>
        [JsonProperty("primaryUsageCount")]
        public long PrimaryUsageCount { get; set; }

        [JsonProperty("totalUsageCount")]
        public long TotalUsageCount { get; set; }

        [JsonProperty("unavailableGreeting")]
        public bool UnavailableGreeting { get; set; }

        [JsonProperty("busyGreeting")]
        public bool BusyGreeting { get; set; }

        [JsonProperty("temporaryGreeting")]
        public bool TemporaryGreeting { get; set; }

        [JsonProperty("useStationLabelAsName")]
        public bool UseStationLabelAsName { get; set; }

        [JsonProperty("holdMusicPlaylist")]
        public object HoldMusicPlaylist { get; set; }

        /// <summary>
        /// The flag and HoldMusicPlaylist are stored independently; nothing in this class keeps
        /// them consistent, and the same holds for OutboundDid/UsePbxOutboundDid and
        /// LocalAreaCode/UsePbxLocalAreaCode.
        /// </summary>
        [JsonProperty("usePbxDefaultHoldMusicPlaylist")]
        public bool UsePbxDefaultHoldMusicPlaylist { get; set; }

        [JsonProperty("outboundDid")]
        public string OutboundDid { get; set; }

        [JsonProperty("usePbxOutboundDid")]
        public bool UsePbxOutboundDid { get; set; }

        [JsonProperty("localAreaCode")]
        public object LocalAreaCode { get; set; }

        [JsonProperty("usePbxLocalAreaCode")]
        public bool UsePbxLocalAreaCode { get; set; }

        /// <summary>
        /// Null when the key is missing or null, so readers of RingSteps, FinalStep or
        /// UnavailableStep must null-check this first.
        /// </summary>
        [JsonProperty("dialPlan")]
        public DialPlan DialPlan { get; set; }

        [JsonProperty("intercomEnabled")]
        public bool IntercomEnabled { get; set; }

        [JsonProperty("forwardCalls")]
        public bool ForwardCalls { get; set; }

        [JsonProperty("forwardingNumber")]
        public object ForwardingNumber { get; set; }

        [JsonProperty("ringback")]
        public string Ringback { get; set; }

        [JsonProperty("ringbackHoldMusicPlaylist")]
        public object RingbackHoldMusicPlaylist { get; set; }

        [JsonProperty("publishPresence")]
        public bool PublishPresence { get; set; }

        /// <summary>
        /// Null when absent, like DialPlan, so dereference it only after a check.
        /// </summary>
        [JsonProperty("voicemailBox")]
        public VoicemailBox VoicemailBox { get; set; }

        [JsonProperty("overrideVoicemailBox")]
        public bool OverrideVoicemailBox { get; set; }

        [JsonProperty("voicemailBoxOverrideTarget")]
        public object VoicemailBoxOverrideTarget { get; set; }

        [JsonProperty("recordIncomingCalls")]
        public bool RecordIncomingCalls { get; set; }

        [JsonProperty("recordOutgoingCalls")]
        public bool RecordOutgoingCalls { get; set; }

        [JsonProperty("interceptIncomingFaxes")]
        public bool InterceptIncomingFaxes { get; set; }

        [JsonProperty("useUsersEmailForIncomingFax")]
        public bool UseUsersEmailForIncomingFax { get; set; }

        [JsonProperty("incomingFaxDestinationEmailAddress")]
        public object IncomingFaxDestinationEmailAddress { get; set; }

        [JsonProperty("forwardIncomingFaxes")]
        public bool ForwardIncomingFaxes { get; set; }

        [JsonProperty("forwardOutgoingFaxes")]
        public bool ForwardOutgoingFaxes { get; set; }

        [JsonProperty("forwardFaxesNotificationEmail")]
        public object ForwardFaxesNotificationEmail { get; set; }

        [JsonProperty("sharedAppearance")]
        public bool SharedAppearance { get; set; }

        /// <summary>
        /// Untyped elements: each one is deserialized on its own into a JToken or a boxed scalar,
        /// and the whole array is null if the key is missing.
        /// </summary>
        [JsonProperty("linePermissions")]
        public object[] LinePermissions { get; set; }

        /// <summary>
        /// One entry per linked user. Nothing here limits how many entries may have Primary set, so
        /// find the primary one by the flag, not by its position.
        /// </summary>
        [JsonProperty("associations")]
        public Association[] Associations { get; set; }
    }

    /// <summary>
    /// Carries both UserJrn and LineJrn, so each entry names both ends of its link. The name and
    /// email strings are taken as sent, with no validation.
    /// </summary>
    public class Association
    {
        [JsonProperty("jrn")]
        public string Jrn { get; set; }

        [JsonProperty("userJrn")]
        public string UserJrn { get; set; }

        [JsonProperty("lineJrn")]
        public string LineJrn { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("externalUserKey")]
        public string ExternalUserKey { get; set; }

        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("primary")]
        public bool Primary { get; set; }
    }

    /// <summary>
    /// Newtonsoft fills RingSteps in the order of the JSON array. FinalStep and UnavailableStep are
    /// single objects next to it, not array elements.
    /// </summary>
    public class DialPlan
    {
        [JsonProperty("ringSteps")]
        public RingStep[] RingSteps { get; set; }

        [JsonProperty("finalStep")]
        public FinalStep FinalStep { get; set; }

        [JsonProperty("unavailableStep")]
        public UnavailableStep UnavailableStep { get; set; }
    }

    /// <summary>
    /// Action is a free string rather than an enum, so any value the service sends is accepted.
    /// Extension and ExternalNumber are object and keep whatever JSON shape arrives.
    /// </summary>
    public class FinalStep
    {
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("extension")]
        public object Extension { get; set; }
        [JsonProperty("externalNumber")]
        public object ExternalNumber { get; set; }
    }

    public class RingStep
    {
        [JsonProperty("confirmPickup")]
        public bool ConfirmPickup { get; set; }

        [JsonProperty("announceCalls")]
        public bool AnnounceCalls { get; set; }

        [JsonProperty("screenCalls")]
        public bool ScreenCalls { get; set; }

        [JsonProperty("description")]
        public object Description { get; set; }

        [JsonProperty("passThruCallerId")]
        public bool PassThruCallerId { get; set; }

        [JsonProperty("callerIdType")]
        public string CallerIdType { get; set; }

        /// <summary>
        /// Timeout in seconds as a long. It is 0 when the key is missing, which this DTO does not
        /// distinguish from an explicit zero.
        /// </summary>
        [JsonProperty("timeoutSeconds")]
        public long TimeoutSeconds { get; set; }

        [JsonProperty("ringItems")]
        public RingItem[] RingItems { get; set; }
    }

    /// <summary>
    /// Line is read as a string while ExternalNumber is object, so the two targets need different
    /// handling by callers.
    /// </summary>
    public class RingItem
    {
        [JsonProperty("destinationType")]
        public string DestinationType { get; set; }

        [JsonProperty("scheduleId")]
        public object ScheduleId { get; set; }

        [JsonProperty("line")]
        public string Line { get; set; }

        [JsonProperty("externalNumber")]
        public object ExternalNumber { get; set; }
    }

    /// <summary>
    /// Same three-field shape as FinalStep, but its selector key is destinationType instead of
    /// action. The two classes therefore cannot be swapped without changing the JSON keys they
    /// bind.
    /// </summary>
    public class UnavailableStep
    {
        [JsonProperty("destinationType")]
        public string DestinationType { get; set; }

        [JsonProperty("extension")]
        public object Extension { get; set; }

        [JsonProperty("externalNumber")]
        public object ExternalNumber { get; set; }
    }

    public class VoicemailBox
    {
        [JsonProperty("jrn")]
        public string Jrn { get; set; }

        [JsonProperty("timeZone")]
        public object TimeZone { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("allowAccessWithoutPassword")]
        public bool AllowAccessWithoutPassword { get; set; }

        [JsonProperty("grantAccessToAssociatedUsers")]
        public bool GrantAccessToAssociatedUsers { get; set; }

        [JsonProperty("goToNextMessageAfterCommand")]
        public bool GoToNextMessageAfterCommand { get; set; }

        [JsonProperty("playMessageEnvelope")]
        public bool PlayMessageEnvelope { get; set; }

        [JsonProperty("sayMessageCallerId")]
        public bool SayMessageCallerId { get; set; }

        [JsonProperty("sayMessageDuration")]
        public bool SayMessageDuration { get; set; }

        /// <summary>
        /// Stored as whole minutes in a long. It sits beside SayMessageDuration by name, but
        /// nothing here checks the two together.
        /// </summary>
        [JsonProperty("sayMessageDurationThresholdMinutes")]
        public long SayMessageDurationThresholdMinutes { get; set; }

        [JsonProperty("allowMessageReview")]
        public bool AllowMessageReview { get; set; }

        [JsonProperty("allowEscapeToOperator")]
        public bool AllowEscapeToOperator { get; set; }

        [JsonProperty("operatorExtension")]
        public object OperatorExtension { get; set; }

        [JsonProperty("operatorExtensionName")]
        public object OperatorExtensionName { get; set; }

        [JsonProperty("sendEmailNotification")]
        public bool SendEmailNotification { get; set; }

        [JsonProperty("emailNotificationEmailAddress")]
        public object EmailNotificationEmailAddress { get; set; }

        [JsonProperty("useUsersEmailAddressForEmailNotification")]
        public bool UseUsersEmailAddressForEmailNotification { get; set; }

        [JsonProperty("transcriptionEnabled")]
        public bool TranscriptionEnabled { get; set; }

        [JsonProperty("attachMessageToEmailNotification")]
        public bool AttachMessageToEmailNotification { get; set; }

        [JsonProperty("deleteMessageAfterEmailingNotification")]
        public bool DeleteMessageAfterEmailingNotification { get; set; }

        /// <summary>
        /// A free string, not an enum, so unknown format values are kept as-is rather than
        /// rejected.
        /// </summary>
        [JsonProperty("attachedMessageFormat")]
        public string AttachedMessageFormat { get; set; }

        [JsonProperty("sendPagerNotification")]
        public bool SendPagerNotification { get; set; }

        [JsonProperty("pagerNotificationEmailAddress")]
        public object PagerNotificationEmailAddress { get; set; }

        [JsonProperty("transcriptionLanguage")]
        public object TranscriptionLanguage { get; set; }
    }
}
