using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SuiteCrm.RecordTypes
{
    internal class SuiteCrmContactRecordType : SuiteCrmRecordTypeBase
    {
        protected override string[] SearchableNameAttributeNames { get; } = { "first_name", "last_name" };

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

        // Save puts the linked account's id into CompanyName before writing.
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.Notes, "description" },
            { AddressBookFieldDescriptor.JobTitle, "title" },
            { AddressBookFieldDescriptor.FirstName, "first_name" },
            { AddressBookFieldDescriptor.LastName, "last_name" },
            { AddressBookFieldDescriptor.Department, "department" },
            { AddressBookFieldDescriptor.Email, "email1" },
            { AddressBookFieldDescriptor.CompanyName, "account_id" },
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.LastName };

        public SuiteCrmContactRecordType(SuiteCrmAddin addin, string[] phoneFieldNames)
            : base(addin, "Contacts", "Contact", phoneFieldNames, true)
        {
        }
    }
}
