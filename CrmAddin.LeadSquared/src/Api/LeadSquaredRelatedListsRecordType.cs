/*
 * Configures a lead's related marketing lists. It hands the shared related-data base an endpoint
 * template with an :id marker, the label "Lists" and the Child kind, and supplies the field table
 * and flags that the base consults.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.LeadSquared.Api {
	internal class LeadSquaredRelatedListsRecordType : LeadSquaredRelatedDataType {
		public override bool SupportsShow => false;

		public override string EntityListName => "";

		/// <summary>
		/// There are three fields: the id, a placeholder icon, and the list name in the Description
		/// role.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Id, "Id", "ID" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder" ),
			new CrmRelatedRecordFieldDescriptor( RelatedFieldWellKnownName.Description, "Name", "Name" ),
		};

		/// <summary>
		/// Marketing lists are the one type fetched as RelatedDataKind.Child.
		/// </summary>
		internal LeadSquaredRelatedListsRecordType( LeadSquaredAddin addin )
			: base( addin, "LeadSegmentation.svc/Lists.GetByLeadId?leadId=:id", "Lists", RelatedDataKind.Child ) {
		}
	}
}
