/*
 * Describes emails as a child related record type with the same five fields as the sibling Vtiger
 * types, but turns an HTML description into plain text before returning it. A description that is
 * not a string, and every other field, goes through the shared base override unchanged, so icon,
 * prefixed id and null-on-error handling still apply.
 */
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    internal class VtigerRelatedEmailsRecordType : VtigerRelatedDataType
    {
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
            {
                var value = base.GetFieldValue(descriptor, json);
                if (value is string html)
                {
                    // The success flag is ignored, so the text is returned as the helper left it.
                    HtmlHelper.TryGetTextFromHtml(html, out var text);
                    return text;
                }
                // Non-string values, including the null the base returns when its read threw, pass
                // through unchanged.
                return value;
            }
            // Id, icon, title and date are handled entirely by the shared override.
            return base.GetFieldValue(descriptor, json);
        }

        internal VtigerRelatedEmailsRecordType(VtigerAddin addin) : base(addin, "Emails", "Emails", RelatedDataKind.Child)
        {
        }



        public override bool SupportsShow => true;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
                        {
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime")
                               };

    }
}
