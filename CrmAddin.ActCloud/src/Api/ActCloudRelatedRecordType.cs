using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    // A list that Act! keeps under a contact or company (<record>/<Id>), read as related data; dated lists are read
    // around today by DateField, and a PopPath gives the page that shows one item.
    internal abstract class ActCloudRelatedRecordType : CrmRelatedRecordType
    {
        protected ActCloudRelatedRecordType(ActCloudAddin addin, string id, string name, RelatedDataKind kind) : base(addin, id, name, kind)
        {
        }

        internal virtual string Select => null;

        internal virtual string Expand => null;

        internal virtual string DateField => null;

        internal virtual string PopPath => null;

        public override bool SupportsShow => PopPath != null;

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, Newtonsoft.Json.Linq.JObject json) =>
            descriptor.WellKnownName == RelatedFieldWellKnownName.Icon ? ActCloudAddin.GetImage(Name) : base.GetFieldValue(descriptor, json);
    }
}
