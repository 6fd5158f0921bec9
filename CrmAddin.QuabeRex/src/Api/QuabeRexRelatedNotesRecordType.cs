/*
 * Describes notes as a related data type of kind Activity under the key "notes", with four JSON
 * properties mapped onto related-record fields; notes cannot be shown individually.
 */
using Newtonsoft.Json.Linq;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
	internal class QuabeRexRelatedNotesRecordType : QuabeRexRelatedDataType
	{
		/// <inherit />
		public override bool SupportsShow => false;

		/// <summary>
		/// The icon field uses "Placeholder" as both label and JSON name, while the title and
		/// timestamp come from "text" and "creation_date".
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = { new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "opportunity_id"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Text", "text"), new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Creation Date", "creation_date") };

		internal QuabeRexRelatedNotesRecordType(QuabeRexAddin addin) : base(addin, "notes", "Notes", RelatedDataKind.Activity) { }
	}
}
