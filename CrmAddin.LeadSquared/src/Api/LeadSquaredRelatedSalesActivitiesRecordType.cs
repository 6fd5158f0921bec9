/*
 * Configures the sales activity list for a lead, requested from SalesActivity.svc/RetrieveByLeadId
 * with the lead id in place of ":id". Its columns map from the ID, Name, Type and CreatedOn
 * fields.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using static IXRIRIX.Common.CrmAddin.RelatedDataKind;
using static IXRIRIX.Common.CrmAddin.RelatedFieldWellKnownName;

namespace CrmAddin.LeadSquared.Api
{
    /// <summary>
    /// Lists a lead's sales activities; EntityListName is empty, and each row's id is read from
    /// "ID".
    /// </summary>
    class LeadSquaredRelatedSalesActivitiesRecordType : LeadSquaredRelatedDataType
    {
        public override bool SupportsShow => false;

        public override string EntityListName => "";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "ID"),
            new CrmRelatedRecordFieldDescriptor(Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(Title, "Name", "Name"),
            new CrmRelatedRecordFieldDescriptor(Other, "Type", "Type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "CreatedOn"),
        };

        /// <summary>
        /// Because the name contains a space, the base class looks up the icon as "SalesActivity",
        /// while ids keep the space, as in "Sales Activity/17".
        /// </summary>
        internal LeadSquaredRelatedSalesActivitiesRecordType(LeadSquaredAddin addin) : base(addin, "SalesActivity.svc/RetrieveByLeadId?leadId=:id", "Sales Activity", Child)
        {
        }
    }
}
