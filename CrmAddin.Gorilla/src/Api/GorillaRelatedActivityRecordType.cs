/*
 * Defines the call activity child records shown against a record, reading each one from callId,
 * notes and dateTime in the JSON; Show is not offered.
 */
using IXRIRIX.Common.CrmAddin;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal class GorillaRelatedActivityRecordType : GorillaRelatedDataType
    {
        public override bool SupportsShow => false;

        /// <summary>
        /// The Icon entry's JSON name is never read, because GorillaRelatedDataType returns the
        /// "CallActivity" image for Icon instead.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "callId"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "notes"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date Time", "dateTime"),
        };

        internal GorillaRelatedActivityRecordType(GorillaAddin addin) : base(addin, "call-activity", "Call Activity", RelatedDataKind.Child)
        {
        }
    }
}
