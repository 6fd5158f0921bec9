using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Freshsales.Api
{
    // Freshsales accounts (sales accounts); they have no e-mail address.
    internal class FreshsalesAccountRecordType : FreshsalesRecordType
    {
        internal const string PluralName = "Accounts";

        public FreshsalesAccountRecordType(FreshsalesAddin addin) : base(addin, "sales_accounts", "Account")
        {
        }

        internal override string ResourceType => "sales_account";
        internal override string PopPath => "accounts";
        protected override string EmailSearchProperty => null;
        protected override string NameSearchProperty => "name";
        protected override string[] PhoneSearchProperties => new[] { "phone" };

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "name", AddressBookFieldDescriptor.CompanyName },
            { "phone", AddressBookFieldDescriptor.Phone },
            { "website", AddressBookFieldDescriptor.Website },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "name" },
            { AddressBookFieldDescriptor.Phone, "phone" },
            { AddressBookFieldDescriptor.Website, "website" },
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.CompanyName };
    }
}
