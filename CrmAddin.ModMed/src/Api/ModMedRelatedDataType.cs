/*
 * Base for related record types that alters how field values are read. Icon fields become an image
 * from ModMedAddin.GetImage keyed by Name without spaces, and Id fields are prefixed with Name and
 * a slash. Any other field that fails to read yields null instead of throwing.
 */
using Newtonsoft.Json.Linq;
using System;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ModMed.Api
{
    internal abstract class ModMedRelatedDataType : CrmRelatedRecordType
    {
        protected ModMedRelatedDataType(ModMedAddin addin, string id, string name, RelatedDataKind relationKind) :
            base(addin, id, name, relationKind)
        {
        }
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                var identifer = Name.Replace(" ", "");
                return ModMedAddin.GetImage(identifer);
            }

            // This read sits outside the try below, so a failure reading the id still throws.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";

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
