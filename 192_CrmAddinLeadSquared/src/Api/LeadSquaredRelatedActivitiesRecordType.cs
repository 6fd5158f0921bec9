using IXRIRIX.Common.CrmAddin;
using static IXRIRIX.Common.CrmAddin.RelatedDataKind;
using static IXRIRIX.Common.CrmAddin.RelatedFieldWellKnownName;

namespace CrmAddin.LeadSquared.Api
{
    /// <summary>
    /// Lists a lead's activities; rows come from the "ProspectActivities" array and are not shown
    /// individually.
    /// </summary>
    class LeadSquaredRelatedActivitiesRecordType : LeadSquaredRelatedDataType
    {
        public override bool SupportsShow => false;

        public override string EntityListName => "ProspectActivities";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "Id"),
            new CrmRelatedRecordFieldDescriptor(Placeholder, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(FriendlyName, "Event Name", "EventName"),
            new CrmRelatedRecordFieldDescriptor(Status, "Type", "Type"),
            new CrmRelatedRecordFieldDescriptor(ModifiedAt, "Created At", "CreatedOn"),
        };

        internal LeadSquaredRelatedActivitiesRecordType(LeadSquaredAddin addin) : base(addin, "ProspectActivity.svc/Retrieve?leadId=:id", "Activity", FromParent)
        {
        }
    }
}
