/*
 * Describes potentials as a child kind of related record with showing enabled, taking the title
 * from the potentialname key while the other fields use the keys shared with sibling types.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    internal class VtigerRelatedPotentialsRecordType : VtigerRelatedDataType
    {
        internal VtigerRelatedPotentialsRecordType(VtigerAddin addin) : base(addin, "Potentials", "Potentials", RelatedDataKind.Child)
        {
        }

        public override bool SupportsShow => true;

        /// <summary>
        /// If Name is "Potentials", the icon lookup asks for image "Potentials" unchanged, since
        /// there are no spaces to strip.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
          {
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "potentialname"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime")
                               };
    }
}
