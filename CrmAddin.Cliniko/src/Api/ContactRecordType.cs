/*
 * Describes the contact record type as a mapping between address book records and contact JSON:
 * two mirrored dictionaries translate the fixed fields each way, GetJsonFromAddressBookRecord adds
 * a phone_numbers array on the way out, and a dynamic descriptor reads that same array back into
 * phone fields. Phone activities are switched off for this type.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;

namespace CrmAddin.Cliniko.Api {
    internal class ContactRecordType : ClinikoRecordType {
        internal const string SingularName = "Contact";
        internal const string PluralName = "contacts";

        public override string EntityApiEndPoint => "contacts";
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Starts from the base class JSON and then sets phone_numbers, replacing any value already
        /// under that key.
        /// </summary>
        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr) {
            var rv = base.GetJsonFromAddressBookRecord(abr);
            var phone_numbers = new JArray();
            foreach (var n in abr.TelephoneNumbers) {
                var jo = new JObject();
                // Only the literal prefix "07" counts as mobile, so "0712345" is Mobile while
                // "+447123" or "0161" are Home; an empty TelephoneNumbers still writes an empty
                // array rather than leaving the key out.
                if (n.StartsWith("07")) {
                    jo["phone_type"] = "Mobile";
                } else {
                    jo["phone_type"] = "Home";
                }
                jo["number"] = n;
                phone_numbers.Add(jo);
            }
            rv["phone_numbers"] = phone_numbers;
            return rv;
        }

        /// <summary>
        /// Holds the same eleven property and descriptor pairs as DescriptorToPropertyMap, keyed
        /// the other way; address_2 and address_3 use the Street2 and Street3 descriptors from
        /// ClinikoRecordType.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>() {
            { "first_name" , AddressBookFieldDescriptor.FirstName },
            { "last_name" , AddressBookFieldDescriptor.LastName },
            { "company_name" , AddressBookFieldDescriptor.CompanyName},
            { "email" , AddressBookFieldDescriptor.Email },
            { "address_1" , AddressBookFieldDescriptor.Street },
            { "address_2" , ClinikoRecordType.Street2 },
            { "address_3" ,  ClinikoRecordType.Street3 },
            { "city" , AddressBookFieldDescriptor.City },
            { "post_code" , AddressBookFieldDescriptor.PostalCode },
            { "state" , AddressBookFieldDescriptor.State },
            { "notes" , AddressBookFieldDescriptor.Notes },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>() {
            { AddressBookFieldDescriptor.FirstName, "first_name" },
            { AddressBookFieldDescriptor.LastName, "last_name" },
            { AddressBookFieldDescriptor.Email, "email" },
            { AddressBookFieldDescriptor.CompanyName, "company_name" },
            { AddressBookFieldDescriptor.Street, "address_1" },
            { ClinikoRecordType.Street2, "address_2" },
            { ClinikoRecordType.Street3, "address_3" },
            { AddressBookFieldDescriptor.City, "city" },
            { AddressBookFieldDescriptor.PostalCode, "post_code" },
            { AddressBookFieldDescriptor.State, "state" },
            { AddressBookFieldDescriptor.Notes, "notes" },

        };

        /// <summary>
        /// Each element of phone_numbers becomes a Phone-based field whose id joins "Phone_" with
        /// its phone_type and whose value is its number, so
        /// {"phone_type":"Mobile","number":"0712345"} reads as Phone_Mobile = 0712345; these keys
        /// match what GetJsonFromAddressBookRecord writes.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() {
            new DynamicDescriptorDefinition() {
                AbfdIdExpression = "Phone_@(path:{phone_type})",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
        };

        public ContactRecordType(ICrmAddin addin) : base(addin, "Contact", "Contact", true) {
        }
    }
}
