using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Freshsales.Api
{
    // Freshsales contacts; the primary account comes in with the contact (include=sales_accounts).
    internal class FreshsalesContactRecordType : FreshsalesRecordType
    {
        internal const string PluralName = "Contacts";

        private static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.ButWithName("Mobile");

        public FreshsalesContactRecordType(FreshsalesAddin addin) : base(addin, "contacts", "Contact")
        {
        }

        internal override string ResourceType => "contact";
        internal override string IncludeResources => "sales_accounts";
        protected override string EmailSearchProperty => "email";
        protected override string NameSearchProperty => "display_name";
        protected override string[] PhoneSearchProperties => new[] { "work_number", "mobile_number" };

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "display_name", AddressBookFieldDescriptor.ContactName },
            { "first_name", AddressBookFieldDescriptor.FirstName },
            { "last_name", AddressBookFieldDescriptor.LastName },
            { "job_title", AddressBookFieldDescriptor.JobTitle },
            { "work_number", AddressBookFieldDescriptor.Phone },
            { "mobile_number", Mobile },
            { "sales_accounts[0].name", AddressBookFieldDescriptor.CompanyName },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "first_name" },
            { AddressBookFieldDescriptor.LastName, "last_name" },
            { AddressBookFieldDescriptor.JobTitle, "job_title" },
            { AddressBookFieldDescriptor.Phone, "work_number" },
            { Mobile, "mobile_number" },
            { AddressBookFieldDescriptor.Email, "email" },
            { AddressBookFieldDescriptor.CompanyName, "name" },
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.LastName };
    }
}
