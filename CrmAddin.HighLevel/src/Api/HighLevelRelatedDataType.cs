/*
 * Base for the related record types, turning a JSON record into field values through the base
 * class. It changes three cases: the icon comes from the type's name, the Id is prefixed with that
 * name, and any other field that fails to read becomes null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace CrmAddin.HighLevel.Api
{
    internal abstract class HighLevelRelatedDataType : IXRIRIX.Common.CrmAddin.CrmRelatedRecordType
    {
        protected HighLevelRelatedDataType(HighLevelAddin addin, string id, string name, IXRIRIX.Common.CrmAddin.RelatedDataKind relationKind) : base(addin, id, name, relationKind)
        {
        }

        internal abstract string PopPath { get; }

        public override object GetFieldValue(IXRIRIX.Common.CrmAddin.CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == IXRIRIX.Common.CrmAddin.RelatedFieldWellKnownName.Icon)
            {
                // Spaces are stripped from Name to form the image key, so a type named "Due Items"
                // would look up "DueItems".
                return HighLevelAddin.GetImage(Name.Replace(" ", ""));
            }

            if (descriptor.WellKnownName == IXRIRIX.Common.CrmAddin.RelatedFieldWellKnownName.Id)
            {
                // Gives values such as "Notes/abc". This call is outside the try below, so an
                // exception while reading the Id is not swallowed.
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }
            // Note that some fields might be missing depending on context (e.g. opp or contact held)
            // In this case we just return null
            try
            {
                return base.GetFieldValue(descriptor, json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
