/*
 * Child related type listing quotes, which cannot be shown. The title comes from model and the
 * description from derivative.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class QuabeRexRelatedQuotesRecordType : QuabeRexRelatedDataType
    {
        public override bool SupportsShow => false;
        /// <summary>
        /// The Icon property is never read; the base picks the image from the name "Quotes".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "quote_id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Model", "model"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "derivative")
        };

        /// <summary>
        /// Ids come out as "Quotes/{quote_id}".
        /// </summary>
        internal QuabeRexRelatedQuotesRecordType(QuabeRexAddin addin) : base(addin, "quotes", "Quotes", RelatedDataKind.Child)
        {
        }
    }
}
