/*
 * Related-activity type that, unlike the deal-style types, adds a Description column and reads
 * SUBJECT and CREATED. It reports RelatedDataKind.Activity and turns SupportsShow off.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bitrix24.Api {
	class Bitrix24RelatedActivityRecordType : Bitrix24RelatedDataType {

		public override bool SupportsShow => false;

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "ID"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "SUBJECT"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "DESCRIPTION"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "CREATED"),
		};

		internal Bitrix24RelatedActivityRecordType(Bitrix24Addin addin) : base(addin, "crm.activity.list", "Activity", RelatedDataKind.Activity) { }

	}
}
