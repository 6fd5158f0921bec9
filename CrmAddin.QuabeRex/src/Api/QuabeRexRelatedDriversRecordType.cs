/*
 * Child related type listing drivers, which cannot be shown. Its id comes from driver_id, and its
 * title is built from the forename and surname template.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class QuabeRexRelatedDriversRecordType : QuabeRexRelatedDataType
    {
        public override bool SupportsShow => false;
        /// <summary>
        /// The Icon property "Placeholder" is never read, because the base returns the image named
        /// after "Drivers" for any Icon field.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "driver_id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Driver Name", "{forename} {surname}"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "")
        };
        /// <summary>
        /// Name "Drivers" is also the id prefix and the image name.
        /// </summary>
        internal QuabeRexRelatedDriversRecordType(QuabeRexAddin addin) : base(addin, "drivers", "Drivers", RelatedDataKind.Child)
        {
        }
    }
}
