/*
 * Describes CRM notes linked to a record, read from the "actions" data and listed by note text and
 * time. Notes cannot be shown.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	internal class HaloRelatedCrmNotesType : HaloRelatedRecordType
	{
		public override bool SupportsShow => false;

		/// <summary>
		/// "{0}" leaves the note's id exactly as the JSON gives it.
		/// </summary>
		protected override string PopFormat { get; } = "{0}";

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Note", "note"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date/Time", "datetime"),
		};

		/// <summary>
		/// The id "CRMNote" is also the path that list queries are built on.
		/// </summary>
		internal HaloRelatedCrmNotesType(HaloAddinBase addin)
            : base(addin, "CRMNote", "CRM Note", "actions", RelatedDataKind.Child)
		{
		}
	}
}
