/*
 * Base for Gorilla related record types: it resolves field values from JSON but supplies icons
 * from add-in images.
 */
using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal abstract class GorillaRelatedDataType :
            CrmRelatedRecordType
    {
        protected GorillaRelatedDataType(GorillaAddin addin, string id, string name, RelatedDataKind relationKind) : base(
            addin, id, name, relationKind)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // The image key is the type name without spaces, so "Call Activity" looks up
                // "CallActivity".
                return GorillaAddin.GetImage(this.Name.Replace(" ",""));
            }
            // Any failure while reading a field yields null, so one bad value does not stop the
            // other fields of the record.
            try
            {
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                return null;
            }
        }
    }
}
