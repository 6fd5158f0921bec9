using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SuiteCrm.RecordTypes
{
    internal class SuiteCrmAccountRecordType : SuiteCrmRecordTypeBase
    {
        protected override string[] SearchableNameAttributeNames { get; } = { "name" };

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "name", AddressBookFieldDescriptor.CompanyName },
            { "description", AddressBookFieldDescriptor.Notes },
            { "account_type", AddressBookFieldDescriptor.ContactType },
            { "phone_office", PhoneOffice },
            { "phone_alternate", PhoneAlternate },
            { "phone_fax", AddressBookFieldDescriptor.Fax },
            { "email1", AddressBookFieldDescriptor.Email },
            { "website", AddressBookFieldDescriptor.Website },
            { "billing_address_street", AddressBookFieldDescriptor.Street },
            { "billing_address_city", AddressBookFieldDescriptor.City },
            { "billing_address_state", AddressBookFieldDescriptor.State },
            { "billing_address_postalcode", AddressBookFieldDescriptor.PostalCode },
            { "billing_address_country", AddressBookFieldDescriptor.Country },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "name" },
            { AddressBookFieldDescriptor.Notes, "description" },
            { AddressBookFieldDescriptor.Email, "email1" },
            { AddressBookFieldDescriptor.Website, "website" },
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.CompanyName };

        public SuiteCrmAccountRecordType(SuiteCrmAddin addin, string[] phoneFieldNames)
            : base(addin, "Accounts", "Account", phoneFieldNames, true)
        {
        }
    }
}
