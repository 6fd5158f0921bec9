/*
 * Describes Workbooks notes as child related records that are listed but not shown. It uses a
 * fixed field list and equality filters on resource_type and resource_id that point at the parent
 * record.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Workbooks.Api
{
    internal class WorkbooksRelatedNoteType : WorkbooksRelatedRecordType
    {
        /// <summary>
        /// Returning false marks notes as not openable through a show call.
        /// </summary>
        public override bool SupportsShow => false;

        public WorkbooksRelatedNoteType(WorkbooksAddin addin) : base(addin, "abstract_notes", "Note", RelatedDataKind.Child)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields => new[] {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Text", "text"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Updated", "updated_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Type", "type")
        };

        /// <summary>
        /// Notes are matched to their parent through resource_type and resource_id, not through the
        /// parent_record fields that activities use.
        /// </summary>
        internal override SearchFilter[] GetFilters(string className, string recordId)
        {
            return new[]
            {
                new SearchFilter { Field = "resource_type", Criteria = className, FilterType = "eq" },
                new SearchFilter { Field = "resource_id", Criteria = recordId, FilterType = "eq" }
            };
        }
    }
}
