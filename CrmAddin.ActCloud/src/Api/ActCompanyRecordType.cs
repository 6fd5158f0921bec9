using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCompanyRecordType : ActCloudRecordType
    {
        internal static string PluralName => "Companies";

        internal static readonly AddressBookFieldDescriptor Fax = AddressBookFieldDescriptor.Fax;

        public ActCompanyRecordType(ActCloudAddin addin) : base(addin, "companies", "Company")
        {
        }

        protected override string NameProperty => "name";

        protected override string[] PhoneProperties => new[] { "phone", "fax" };

        protected override string EmailProperty => null;

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["name"] = AddressBookFieldDescriptor.CompanyName,
            ["phone"] = AddressBookFieldDescriptor.Phone,
            ["fax"] = Fax,
            ["website"] = AddressBookFieldDescriptor.Website,
            ["businessAddress.line1"] = AddressBookFieldDescriptor.Street,
            ["businessAddress.city"] = AddressBookFieldDescriptor.City,
            ["businessAddress.state"] = AddressBookFieldDescriptor.State,
            ["businessAddress.postalCode"] = AddressBookFieldDescriptor.PostalCode,
            ["businessAddress.country"] = AddressBookFieldDescriptor.Country,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.CompanyName] = "name",
            [AddressBookFieldDescriptor.Phone] = "phone",
            [Fax] = "fax",
            [AddressBookFieldDescriptor.Website] = "website",
            [AddressBookFieldDescriptor.Street] = "businessAddress.line1",
            [AddressBookFieldDescriptor.City] = "businessAddress.city",
            [AddressBookFieldDescriptor.State] = "businessAddress.state",
            [AddressBookFieldDescriptor.PostalCode] = "businessAddress.postalCode",
            [AddressBookFieldDescriptor.Country] = "businessAddress.country",
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.CompanyName };
    }
}
