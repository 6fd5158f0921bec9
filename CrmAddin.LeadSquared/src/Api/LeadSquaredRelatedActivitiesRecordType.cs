/*
 * Configures the activity list for a lead. Requests go to ProspectActivity.svc/Retrieve with the
 * lead id in place of ":id", and rows are read from the ProspectActivities array.
 */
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
            new CrmRelatedRecordFieldDescriptor(Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(Title, "Event Name", "EventName"),
            new CrmRelatedRecordFieldDescriptor(Other, "Type", "Type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "CreatedOn"),
        };

        /// <summary>
        /// The name "Activity" drives the shared base behaviour: row ids become "Activity/{Id}",
        /// and the placeholder icon is looked up under "Activity".
        /// </summary>
        internal LeadSquaredRelatedActivitiesRecordType(LeadSquaredAddin addin) : base(addin, "ProspectActivity.svc/Retrieve?leadId=:id", "Activity", Child)
        {
        }
    }
}
