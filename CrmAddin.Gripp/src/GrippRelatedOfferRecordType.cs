/*
 * Describes Gripp offers as child related records, mapping id, date, name and description from the
 * offer JSON. The Icon property Quote is looked up as a JSON path, and when it finds nothing the
 * Quote image is used.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    internal class GrippRelatedOfferRecordType : GrippRelatedRecordType
    {
        /// <summary>
        /// These are the offer's link field names. Unlike the base defaults, employee maps to the
        /// plural employees, while company and contact keep their own names.
        /// </summary>
        internal override Dictionary<string, string> LinkFields => new Dictionary<string, string>
        {
            {"company", "company"},
            {"contact", "contact"},
            {"employee", "employees"},
        };

        public GrippRelatedOfferRecordType(GrippAddin addin) : base(addin, "offer", "Offer", RelatedDataKind.Child)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get
            {
                return new[]{
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, nameof(Id), "id"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Quote"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "date"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                };
            }
        }
    }
}
