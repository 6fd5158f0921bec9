/*
 * Describes the related notes of a record: which note JSON properties fill the id, date, content,
 * title and icon fields. Notes can be neither shown nor edited.
 */
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoRecruit
{
	class ZohoRecruitRelatedNotesType : ZohoRecruitRelatedDataRecordType
	{
		/// <summary>
		/// Icon's "Note" is a literal module name passed to the image lookup, not a JSON path.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"Modified", "Modified_Time"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Content", "Note_Content"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,"Title", "Note_Title"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Note")
		};

		public ZohoRecruitRelatedNotesType(ZohoRecruitAddin addin) : base(addin, "Notes", "Note", RelatedDataKind.Activity)
        {
        }

        /// <summary>
        /// Both overrides turn off actions that the base types allow, leaving the listed fields
        /// display-only.
        /// </summary>
        public override bool SupportsShow => false;
        public override bool SupportsEdit => false;
	}
}
