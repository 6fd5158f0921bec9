/*
 * Result codes carried in every response's EventCode. Each has the readable text that
 * EnumHelper.GetDescription copies into EventDescription. Zero is success, every failure is
 * negative, and 1 stands apart from both.
 */
using System.ComponentModel;

namespace Altatec.TransactionIM.Client.Common
{
    /// <summary>
    /// Values are explicit, so the numbers sent in responses do not depend on member order. A new
    /// code must take an unused value: if two members shared a value, GetDescription could return
    /// the other member's text, and GetEnumValuesWithDescription would throw.
    /// </summary>
    public enum TransactionIMEvent
    {
        /// <summary>
        /// This is the most negative code; from here the values rise in steps of one up to Success.
        /// </summary>
        [Description("Missing subscription item")]
        MissingSubscriptionItem = -44,
        
        [Description("Cannot open the attachment for deletion")]
        CannotOpenAttachmentForDeletion = -43,

        [Description("Invalid entity guid")]
        InvalidEntityGuid = -42,

        [Description("Patient not selected")]
        PatientNotSelected = -41,
        
        [Description("User is not allowed to delete the Entity")]
        UserNotAllowedToDelete = -40,

        [Description("Saving mode is currently disabled")]
        SavingModeIsCurrentlyDisabled = -39,

        [Description("Entity in consultation edit mode and cannot be deleted")]
        EntityInConsultationEditMode = -38,

        [Description("Attachment is part of an assessment and cannot be deleted")]
        AttachmentPartOfAssessment = -37,

        [Description("Entity not found in patient records")]
        EntityNotFound = -36,

        [Description("Maximum connections reached")]
        MaximumConnectionsReached = -35,

        [Description("TransactionIM not started - multiple instance of ALTATECWeb exists")]
        TransactionIMServerNotStarted = -34,

        [Description("Unable to write to client stream")]
        UnableToWriteToClientStream = -33,

        [Description("Unspecified response")]
        UnspecifiedResponse = -32,

        [Description("Unspecified application identifier")]
        UnspecifiedApplicationIdentifier = -31,

        [Description("Invalid encrypted symmetric key")]
        InvalidEncryptedSymmetricKey = -30,

        [Description("Module not accessible to organisation")]
        ModuleNotAccessibleToOrg = -29,

        [Description("Module not accessible to user")]
        ModuleNotAccessibleToUser = -28,

        [Description("Cannot swap patient info needed")]
        CannotSwapPatientInfoNeeded = -27,

        [Description("Module already selected")]
        ModuleAlreadySelected = -26,

        [Description("Unauthorised module")]
        UnauthorisedModule = -25,

        [Description("Patient already selected")]
        PatientAlreadySelected = -24,

        [Description("Invalid process request type")]
        InvalidProcessRequestType = -23,

        [Description("Invalid encrypted request")]
        InvalidEncryptedRequest = -22,

        [Description("Invalid message request type")]
        InvalidMessageRequestType = -21,

        [Description("Invalid patient identifier")]
        InvalidPatientIdentifier = -20,

        [Description("Invalid patient identifier type")]
        InvalidPatientIdentifierType = -19,

        [Description("Patient not identified")]
        PatientNotIdentified = -18,

        [Description("Invalid module")]
        InvalidModule = -17,

        [Description("Open dialogs or unsaved data exists")]
        OpenDialogsOrUnsavedDataExists = -16,

        [Description("Session locked")]
        SessionLocked = -15,

        [Description("Callback irresponsive")]
        CallbackIrresponsive = -14,

        [Description("Invalid public key detected")]
        InvalidPublicKeyDetected = -13,

        [Description("Invalid subscriber identifier")]
        InvalidSubscriberIdentifier = -12,

        [Description("Invalid callback")]
        InvalidCallback = -11,

        [Description("Invalid request type")]
        InvalidRequestType = -10,

        [Description("Subscription reassigned to new callback")]
        SubscriptionReassignedToNewCallback = -9,

        [Description("Duplicate subscription request")]
        DuplicateSubscriptionRequest = -8,

        [Description("Callback in use")]
        CallbackInUse = -7,

        [Description("Invalid user details")]
        InvalidUserDetails = -6,

        [Description("Invalid application identifier")]
        InvalidApplicationIdentifier = -5,

        [Description("Invalid symmetric key")]
        InvalidSymmetricKey = -4,

        [Description("Invalid request")]
        InvalidRequest = -3,

        [Description("Multiple instance of ALTATECWeb exists")]
        MultipleInstancesOfAltatecWeb = -2,

        [Description("Unexpected error occured")]
        UnexpectedError = -1,

        /// <summary>
        /// Both default(TransactionIMEvent) and the default int 0 of a response's EventCode map
        /// here, so a response whose code is never assigned reads as success.
        /// </summary>
        [Description("Success")]
        Success = 0,

        /// <summary>
        /// This is the only positive value. A caller testing for failure with &lt; 0 sees it as not
        /// failed, while one testing != Success sees it as not successful.
        /// </summary>
        [Description("Patient is confidential. Manual intervention required in Altatec Web")]
        PatientIsConfidential = 1
    }
}
