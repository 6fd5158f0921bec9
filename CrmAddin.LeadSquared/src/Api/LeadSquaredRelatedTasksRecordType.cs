/*
 * Configures a lead's tasks for the related-data base type: a task endpoint template keyed by :id,
 * the label "Tasks", the Child kind, a six-entry field table and the "TaskList" entity list name.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.LeadSquared.Api {
	internal class LeadSquaredRelatedTasksRecordType : LeadSquaredRelatedDataType {
		public override bool SupportsShow => false;

		public override string EntityListName => "TaskList";

		/// <summary>
		/// Name and Description both map to the Description role, Status falls under Other, and the
		/// id descriptor's third value is TaskID rather than Id.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Id, "Id", "TaskID" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Description, "Name", "Name" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Description, "Description", "Description" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Other, "Status", "Status" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.DateTime, "Created At", "CreatedOn" ),
		};

		/// <summary>
		/// The ":id" marker in the endpoint stands for the lead's id. Tasks come back as
		/// RelatedDataKind.Child, unlike lists.
		/// </summary>
		internal LeadSquaredRelatedTasksRecordType( LeadSquaredAddin addin )
			: base( addin, "LeadManagement.svc/RetrieveTaskByLeadId?leadId=:id", "Tasks", RelatedDataKind.Child ) {
		}
	}
}
