using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActContactRecordType : ActCloudRecordType
    {
        internal static string PluralName => "Contacts";

        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor Home = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home");

        public ActContactRecordType(ActCloudAddin addin) : base(addin, "contacts", "Contact")
        {
        }

        protected override string NameProperty => "fullName";

        protected override string[] PhoneProperties => new[] { "businessPhone", "mobilePhone", "homePhone" };

        protected override string EmailProperty => "emailAddress";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["fullName"] = AddressBookFieldDescriptor.ContactName,
            ["firstName"] = AddressBookFieldDescriptor.FirstName,
            ["lastName"] = AddressBookFieldDescriptor.LastName,
            ["company"] = AddressBookFieldDescriptor.CompanyName,
            ["jobTitle"] = AddressBookFieldDescriptor.JobTitle,
            ["businessPhone"] = AddressBookFieldDescriptor.Phone,
            ["mobilePhone"] = Mobile,
            ["homePhone"] = Home,
            ["emailAddress"] = AddressBookFieldDescriptor.Email,
            ["businessAddress.line1"] = AddressBookFieldDescriptor.Street,
            ["businessAddress.city"] = AddressBookFieldDescriptor.City,
            ["businessAddress.state"] = AddressBookFieldDescriptor.State,
            ["businessAddress.postalCode"] = AddressBookFieldDescriptor.PostalCode,
            ["businessAddress.country"] = AddressBookFieldDescriptor.Country,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.ContactName] = "fullName",
            [AddressBookFieldDescriptor.FirstName] = "firstName",
            [AddressBookFieldDescriptor.LastName] = "lastName",
            [AddressBookFieldDescriptor.CompanyName] = "company",
            [AddressBookFieldDescriptor.JobTitle] = "jobTitle",
            [AddressBookFieldDescriptor.Phone] = "businessPhone",
            [Mobile] = "mobilePhone",
            [Home] = "homePhone",
            [AddressBookFieldDescriptor.Email] = "emailAddress",
            [AddressBookFieldDescriptor.Street] = "businessAddress.line1",
            [AddressBookFieldDescriptor.City] = "businessAddress.city",
            [AddressBookFieldDescriptor.State] = "businessAddress.state",
            [AddressBookFieldDescriptor.PostalCode] = "businessAddress.postalCode",
            [AddressBookFieldDescriptor.Country] = "businessAddress.country",
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.LastName };
    }
}
