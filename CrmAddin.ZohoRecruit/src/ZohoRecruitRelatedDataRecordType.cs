/*
 * Shared base for the add-in's related-record types: they are editable unless a subclass says
 * otherwise, and field values are adjusted before the base class's generic lookup. Icons come from
 * a module name, and activity types whose id starts with To_Dos get their own date and id rules.
 */
using System;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoRecruit
{
    abstract class ZohoRecruitRelatedDataRecordType : CrmRelatedRecordType
    {
        protected ZohoRecruitRelatedDataRecordType(ZohoRecruitAddin addin, string id, string name, RelatedDataKind relationKind) : base(addin, id, name, relationKind)
        {
        }

		public override bool SupportsEdit => true;

		public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // A Property starting with ":" is a JSON path to read the module name from, so
                // ":Activity_Type" with value "Calls" yields "Calls". Any other Property is used
                // as the name itself.
                var moduleName = descriptor.Property.StartsWith(":") ? (string)json.SelectToken(descriptor.Property.Substring(1)) : descriptor.Property;
                // Only these three activity module names go through StripSuffix("s") before the
                // image lookup.
                if (moduleName == "Calls" || moduleName == "Events" || moduleName == "Tasks") moduleName = moduleName.StripSuffix("s");
                return ZohoRecruitAddin.GetImage(moduleName);
            }
            if (Id.StartsWith("To_Dos"))
            {
                if (descriptor.WellKnownName == RelatedFieldWellKnownName.DateTime)
                {
                    if ((string)json["Activity_Type"] == "Calls")
                    {
                        // Only call activities take their date from Call_Start_Time; other
                        // activity types use the base lookup.
                        return (DateTime)json["Call_Start_Time"];
                    }
                }
                else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
                {
                    // For example id 5 with Activity_Type Tasks gives "id=5&module=Tasks".
                    return "id=" + (string)json["id"] + "&module=" + (string)json["Activity_Type"];
                }
            }
            return base.GetFieldValue(descriptor, json);
        }
    }
}
