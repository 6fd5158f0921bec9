/*
 * Lists the sites of one company as Child related records from the companies/:id/sites path, with
 * Show turned off.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    class ConnectWiseRelatedCompanySiteRecordType : ConnectWiseRelatedDataType
    {
        public override bool SupportsShow => false;

        /// <summary>
        /// Only three descriptors are given, so sites carry an id, icon and title but no date.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
            {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Site Name", "name"),
            };

        internal ConnectWiseRelatedCompanySiteRecordType(ConnectWiseAddin addin)
            : base(addin, $"{ConnectWiseSettings.CompanyUrlPath}/companies/:id/sites", "Site", RelatedDataKind.Child){;}
    }
}
