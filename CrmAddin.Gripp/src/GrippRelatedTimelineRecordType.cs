/*
 * Describes Gripp timeline entries as child related records that can be neither shown nor edited.
 * The icon comes from the appointment type's search name. Empty subjects fall back to a label
 * chosen by timeline type, and HTML messages are reduced to plain text where the helper can do so.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.Common;

namespace CrmAddin.Gripp
{
    internal class GrippRelatedTimelineRecordType : GrippRelatedRecordType
    {
        public override bool SupportsShow => false;

        public override bool SupportsEdit => false;

        public GrippRelatedTimelineRecordType(GrippAddin addin) : base(addin, "timelineentry", "Timeline Entry", RelatedDataKind.Child)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get
            {
                return new[]{
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, nameof(Id), "id"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "appointmenttype.searchname"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "date"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Message", "message"),
                };
            }
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
            {
                // This path is read separately from the subject and is only used to pick a
                // fallback title.
                var timelineType = (string)json.SelectToken("timelinetype.searchname");
                string value = (string)json.SelectToken(descriptor.Property);
                if (string.IsNullOrEmpty(value))
                {
                    // For example, an empty subject with timeline type SYSTEMMESSAGE gives System
                    // message, USERMESSAGE gives Note, and any other type gives (no title); this
                    // bypasses the base (no name) fallback.
                    if (timelineType == "SYSTEMMESSAGE")
                        value = "System message";
                    else if (timelineType == "USERMESSAGE")
                        value = "Note";
                    else
                        value = "(no title)";
                }
                return value;
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
            {
                var html = (string) json.SelectToken(descriptor.Property);
                // When the text cannot be extracted, the raw value is returned unchanged, whether
                // that is HTML or null.
                return HtmlHelper.TryGetTextFromHtml(html, out var plain) ? plain : html;
            }
            return base.GetFieldValue(descriptor, json);
        }
    }
}
