/*
 * Configures the notes attached to a lead for the related-data base type, pairing a note retrieval
 * endpoint keyed by :id with a field table and the "List" entity list name.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.LeadSquared.Api {
	internal class LeadSquaredRelatedNotesRecordType : LeadSquaredRelatedDataType {
		public override bool SupportsShow => false;

		public override string EntityListName => "List";

		/// <summary>
		/// The third value of each descriptor differs from its label only for the id
		/// (ProspectNoteId) and date (CreatedOn) entries.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Id, "Id", "ProspectNoteId" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Description, "Note", "Note" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.DateTime, "Created At", "CreatedOn" ),
		};

		internal LeadSquaredRelatedNotesRecordType( LeadSquaredAddin addin )
			: base( addin, "LeadSegmentation.svc/RetrieveNote?RelatedId=:id", "Notes", RelatedDataKind.Child ) {
		}
	}
}
