/*
 * Base for LeadSquared related lists that changes how field values are read from a related
 * record's JSON: the icon comes from the addin's images, the Id gets a type prefix, and read
 * failures give null.
 */
using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using static IXRIRIX.Common.CrmAddin.RelatedDataKind;
using static IXRIRIX.Common.CrmAddin.RelatedFieldWellKnownName;

namespace CrmAddin.LeadSquared.Api
{
    abstract class LeadSquaredRelatedDataType : CrmRelatedRecordType
    {
        public abstract string EntityListName { get; }

        protected LeadSquaredRelatedDataType(LeadSquaredAddin addin, string id, string name, RelatedDataKind relationKind) : base(addin, id, name, relationKind)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == Icon)
            {
                // The image is looked up by Name with spaces removed, e.g. Sales Activities looks
                // up SalesActivities.
                return LeadSquaredAddin.GetImage(Name.Replace(" ", ""));
            }

            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // Prefixes the Name, so a base value of 42 on the Opportunity type becomes
                // Opportunity/42.
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }

            try
            {
                // Any exception from the base read becomes null, so one bad field does not fail
                // the record.
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                return null;
            }
        }
    }
}
