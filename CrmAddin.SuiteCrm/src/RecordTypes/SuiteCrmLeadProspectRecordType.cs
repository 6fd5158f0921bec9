/*
 * Maps lead-like SuiteCRM modules to address-book fields for reading and writing. It supplies the
 * three attributes searched by name, a read map from attribute to descriptor, a narrower write
 * map, and LastName as the one required descriptor. The base constructor then adds the configured
 * phone fields to both maps and enables creation.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SuiteCrm.RecordTypes
{
    internal class SuiteCrmLeadProspectRecordType : SuiteCrmRecordTypeBase
    {
        /// <summary>
        /// A search's combined name text is matched with LIKE against each of these attributes.
        /// </summary>
        protected override string[] SearchableNameAttributeNames { get; } = { "account_name", "first_name", "last_name" };

        /// <summary>
        /// Read map, used when turning a record's attributes into address-book fields. Its keys
        /// also form the field list requested by searches. It is an instance initializer, so it is
        /// already filled when the base constructor adds phone fields to it.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "description", AddressBookFieldDescriptor.Notes },
            { "first_name", AddressBookFieldDescriptor.FirstName },
            { "last_name", AddressBookFieldDescriptor.LastName },
            { "title", AddressBookFieldDescriptor.JobTitle },
            { "department", AddressBookFieldDescriptor.Department },
            { "phone_home", PhoneHome },
            { "phone_mobile", PhoneMobile },
            { "phone_work", PhoneWork },
            { "phone_other", PhoneOther },
            { "phone_fax", AddressBookFieldDescriptor.Fax },
            { "email1", AddressBookFieldDescriptor.Email },
            { "primary_address_street", AddressBookFieldDescriptor.Street },
            { "primary_address_city", AddressBookFieldDescriptor.City },
            { "primary_address_state", AddressBookFieldDescriptor.State },
            { "primary_address_postalcode", AddressBookFieldDescriptor.PostalCode },
            { "primary_address_country", AddressBookFieldDescriptor.Country },
            { "account_name", AddressBookFieldDescriptor.CompanyName },
        };

        /// <summary>
        /// Narrower than the read map: fixed phones, fax and address fields are read but not
        /// written. Only the phone fields added by the base constructor appear in both maps.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.Notes, "description" },
            { AddressBookFieldDescriptor.JobTitle, "title" },
            { AddressBookFieldDescriptor.FirstName, "first_name" },
            { AddressBookFieldDescriptor.LastName, "last_name" },
            { AddressBookFieldDescriptor.Department, "department"},
            { AddressBookFieldDescriptor.Email, "email1" },
            { AddressBookFieldDescriptor.CompanyName, "account_name" },
        };

        /// <summary>
        /// LastName is the one descriptor this type marks as required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.LastName };

        public SuiteCrmLeadProspectRecordType(SuiteCrmAddin addin, string module, string displayNameSingular, string[] phoneFieldNames)
        : base(addin, module, displayNameSingular, phoneFieldNames, true)
        {
            // Only the Leads module gets these two extra read mappings. They are added after the
            // base constructor has built FieldNamesCsv, so searches do not request them.
            if (module == "Leads")
            {
                PropertyToDescriptorMap["status_description"] = AddressBookFieldDescriptor.ContactType;
                PropertyToDescriptorMap["website"] = AddressBookFieldDescriptor.Website;
            }
        }
    }
}
