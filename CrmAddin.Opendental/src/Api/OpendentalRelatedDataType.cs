/*
 * Base for related record types that offers no detail view and overrides field lookup. Icons come
 * from the addin's images, titles get the type name prefixed, and other fields fall back to the
 * base lookup.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Opendental.Api
{
    internal abstract class OpendentalRelatedDataType : CrmRelatedRecordType
    {
        public override bool SupportsShow => false;
        protected OpendentalRelatedDataType(OpendentalAddin addin, string id, string name, RelatedDataKind relationKind) : base(addin, id, name, relationKind) { }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // Spaces are removed from the name, so "Historical Appointment" asks for the image
                // "HistoricalAppointment".
                return OpendentalAddin.GetImage(Name.Replace(" ", ""));
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
            {
                // This will generate something like "Appointment/1234"
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }
            try
            {
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                // A lookup error leaves the field empty (null) rather than failing the whole
                // record.
                return default;
            }
        }
    }
}
