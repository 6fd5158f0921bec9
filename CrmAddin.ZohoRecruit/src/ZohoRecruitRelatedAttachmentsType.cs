/*
 * Describes the related attachments of a record: which attachment JSON properties fill each
 * well-known field, that attachments cannot be edited, and how the Id value is built. Link
 * attachments return their URL as the Id, while stored files get a ViewAttachment query naming the
 * file, the record id and the file name.
 */
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoRecruit
{
	class ZohoRecruitRelatedAttachmentsType : ZohoRecruitRelatedDataRecordType
	{
		/// <summary>
		/// Property paths into each attachment's JSON; "Category.name" is a nested path, and the
		/// Icon entry holds a literal module name, not a path.
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"Modified", "Modified_Time"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Category", "Category.name"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title,"File Name", "File_Name"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Attachment"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Attachment URL", "Attachment_URL")
		};
        public ZohoRecruitRelatedAttachmentsType(ZohoRecruitAddin addin) : base(addin, "Attachments", "Attachment", RelatedDataKind.Activity)
        {
        }

        public override bool SupportsEdit => false;

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // Only the Id field is built here; all other fields fall back to the shared base
            // logic.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                var type = (string)json["$type"];
                if (type == "Link URL")
                {
	                return (string)json["$link_url"];
                }
	            // An empty parsed query gives a writable collection whose ToString joins
	            // URL-encoded pairs; for example file id f1, id 7 and name a.pdf give
	            // "ViewAttachment?fileId=f1&id=7&name=a.pdf&downLoadMode=image".
	            var qs = HttpUtility.ParseQueryString("");
	            qs["fileId"] = (string)json["$file_id"];
	            qs["id"] = (string)json["id"];
	            qs["name"] = (string)json["File_Name"];
	            qs["downLoadMode"] = "image";
	            return "ViewAttachment?" + qs.ToString();
            }
            return base.GetFieldValue(descriptor, json);
        }
	}
}
