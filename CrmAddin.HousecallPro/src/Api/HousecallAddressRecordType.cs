/*
 * Describes customer addresses as child related records read from the customer-scoped addresses
 * path, and turns each address JSON object into display values. The Description field is built
 * from several address parts, the Type field is reworded into a label, and every other field falls
 * back to the base class lookup.
 */
using System.Linq;
using CrmAddin.HousecallPro;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.HousecallPro.Api
{
    internal class HousecallAddressRecordType : HousecallRelatedRecordType
    {
        public HousecallAddressRecordType(HousecallProAddin addin)
            : base(addin, "customers/:customer_id/addresses", "Address", RelatedDataKind.Child)
        {
        }
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; }
            = new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Address","*"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Type", "type"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon","placeholder")
            };

        /// <summary>
        /// The order of these keys sets the order of the parts in the joined description.
        /// </summary>
        internal static readonly string[] AddresFieldNames = { "street", "street_line_2", "city", "state", "zip", "country" };


        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
            {
                // A missing key casts to null, so missing and blank parts are dropped alike; for
                // example street "1 Main St", city "Austin", zip "" gives "1 Main St, Austin".
                var values = AddresFieldNames.Select(p=> (string)json[p]).Where(v=>!string.IsNullOrWhiteSpace(v));
                return string.Join(", ", values);
            }

            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Other)
            {
                var val = (string)base.GetFieldValue(descriptor, json);
                // Expects a non-empty type value; "billing" becomes "Billing address".
                return $"{char.ToUpper(val[0])}{val.Substring(1)} address";
            }

            return base.GetFieldValue(descriptor, json);
        }
    }
}
