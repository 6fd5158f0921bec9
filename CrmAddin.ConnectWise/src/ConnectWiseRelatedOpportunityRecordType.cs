/*
 * Describes ConnectWise opportunities as Child related records queried from the sales path, the
 * same path the activity type uses with the Activity kind.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    /// <summary>
    /// The type does not override SupportsShow, unlike the note and site types.
    /// </summary>
    class ConnectWiseRelatedOpportunityRecordType : ConnectWiseRelatedDataType
    {
        /// <summary>
        /// Unlike the activity fields, a Description field is read from notes and shown under the
        /// Notes label.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
            {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Opportunity Name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "notes"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "dateStart"),
            };

        internal ConnectWiseRelatedOpportunityRecordType(ConnectWiseAddin addin)
            : base(addin, ConnectWiseSettings.SalesUrlPath + "/opportunities?conditions=:contactType/id=:id", "Opportunity", RelatedDataKind.Child){;}
    }
}
