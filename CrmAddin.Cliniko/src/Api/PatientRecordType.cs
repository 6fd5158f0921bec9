/*
 * Describes the patient record type, converting between address book records and patient JSON:
 * mirrored dictionaries carry the fixed fields, GetJsonFromAddressBookRecord writes numbers under
 * patient_phone_numbers, and a dynamic descriptor reads that array back into phone fields. Unlike
 * the contact and user types, patients allow phone activities, both plain and shown.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Cliniko.Api {
    internal class PatientRecordType : ClinikoRecordType {
        internal const string SingularName = "Patient";
        internal const string PluralName = "patients";

        public override string EntityApiEndPoint => "patients";
        public override bool SupportsCreatePhoneActivity => true;
        public override bool SupportsCreatePhoneActivityAndShow => true;

        /// <summary>
        /// Numbers go under patient_phone_numbers rather than the phone_numbers key the contact
        /// type uses, and the selector below reads the same key; changing one without the other
        /// would stop numbers coming back as phone fields.
        /// </summary>
        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr) {
            var rv = base.GetJsonFromAddressBookRecord(abr);
            var phone_numbers = new JArray();
            foreach (var n in abr.TelephoneNumbers) {
                var jo = new JObject();
                // A number is Mobile only when it begins with "07", so "0798" is Mobile and
                // "+4479" is Home; an empty TelephoneNumbers still writes an empty array.
                if (n.StartsWith("07")) {
                    jo["phone_type"] = "Mobile";
                } else {
                    jo["phone_type"] = "Home";
                }
                jo["number"] = n;
                phone_numbers.Add(jo);
            }
            rv["patient_phone_numbers"] = phone_numbers;
            return rv;
        }

        /// <summary>
        /// Same eleven pairs as DescriptorToPropertyMap in reverse; Street2 and Street3 come from
        /// ClinikoRecordType for the address_2 and address_3 properties.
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
        /// Turns each patient_phone_numbers entry into a field built on Phone, with id "Phone_"
        /// plus its phone_type, so a Home entry becomes Phone_Home holding its number.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() {
            new DynamicDescriptorDefinition() {
                AbfdIdExpression = "Phone_@(path:{phone_type})",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.patient_phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
        };

        public PatientRecordType(ICrmAddin addin) : base(addin, "Patient", "Patient", true) {
        }
    }
}
