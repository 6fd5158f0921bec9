/*
 * Describes the reviews related to a record, mapping review JSON to id, modified time, comments,
 * name and icon.
 */
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoRecruit
{
	/// <summary>
	/// Reviews for a record, shown as messages and editable through the base setting.
	/// </summary>
	class ZohoRecruitRelatedReviewsType : ZohoRecruitRelatedDataRecordType
	{
		/// <summary>
		/// "Review" has no leading ":", so the base uses it directly as the image name.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"Modified", "Modified_Time"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Comments", "Review_Comments"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,"Name", "Review_Name"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Review")
		};
        /// <summary>
        /// The "Reviews" id does not start with "To_Dos", so the base's To_Dos rules never apply.
        /// </summary>
        public ZohoRecruitRelatedReviewsType(ZohoRecruitAddin addin) : base(addin, "Reviews", "Review", RelatedDataKind.Activity)
        {
        }
	}
}
