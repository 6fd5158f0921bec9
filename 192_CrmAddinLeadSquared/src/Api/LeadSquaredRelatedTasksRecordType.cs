using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.LeadSquared.Api {
	/// <summary>
	/// Task records linked to a lead. The third value of each descriptor names the returned field.
	/// For example, the id is read from "TaskID", while the display label stays "Id".
	/// </summary>
	internal class LeadSquaredRelatedTasksRecordType : LeadSquaredRelatedDataType {
		public override bool SupportsShow => false;

		public override string EntityListName => "TaskList";

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Id, "Id", "TaskID" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Placeholder, "Placeholder", "Placeholder" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Description, "Name", "Name" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Notes, "Description", "Description" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Status, "Status", "Status" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.CreatedOn, "Created At", "CreatedOn" ),
		};

		/// <summary>
		/// The ":id" marker in the endpoint stands for the lead's id. Tasks come back as
		/// RelatedDataKind.Single, unlike lists.
		/// </summary>
		internal LeadSquaredRelatedTasksRecordType( LeadSquaredAddin addin )
			: base( addin, "LeadManagement.svc/RetrieveTaskByLeadId?leadId=:id", "Tasks", RelatedDataKind.Single ) {
		}
	}
}
