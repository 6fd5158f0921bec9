/*
 * Base for ConnectWise related-record types; it builds icons and ids itself and turns other failed
 * field lookups into null.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    abstract class ConnectWiseRelatedDataType : CrmRelatedRecordType
    {
        protected ConnectWiseRelatedDataType(ConnectWiseAddin addin, string id, string name, RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
            {;
            }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // The Icon descriptor's JSON path is never read; a Name such as Company Note would
            // look up CompanyNote.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                return ConnectWiseAddin.GetImage(Name.Replace(" ", ""));
            }

            // With id 42 and Name Ticket this yields Ticket/42; a failing base lookup here is not
            // caught.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                return $"{Name}/{base.GetFieldValue(descriptor, json)}";
            }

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
