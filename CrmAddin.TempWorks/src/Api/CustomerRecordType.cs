/*
 * Describes the customer record type: it is searched at Search/Customers and identified by
 * customerId. Only the customer name and office phone are mapped, to the ContactName and Phone
 * fields, and ContactName is required.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.TempWorks.Api
{
    internal class CustomerRecordType : TempWorksRecordType
    {
        protected override int originTypeId => 2;
        protected override string IdProperty => "customerId";
        internal static string SingularName { get; } = "Customer";
        internal static string PluralName { get; } = SingularName + "s";
        protected override string EntityApiEndPoint => "Search/Customers";
        /// <summary>
        /// Has no initializer; the constructor body fills it. Until then, including while the base
        /// constructor runs, it is null, unlike the initialized maps in the Contact and Employee
        /// types, which are set before their base constructor is called.
        /// </summary>
        public override Dictionary<string, string> PropertyToGuidMap { get; set; }
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                ["customerName"] = AddressBookFieldDescriptor.ContactName,
                ["officePhone"] = AddressBookFieldDescriptor.Phone
            };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
             new Dictionary<AddressBookFieldDescriptor, string>
             {
                 [AddressBookFieldDescriptor.ContactName] = "customerName",
                 [AddressBookFieldDescriptor.Phone] = "officePhone"
             };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.ContactName 
        };

        /// <summary>
        /// The name argument works out to "Customer" once "RecordType" is removed from the class
        /// name.
        /// </summary>
        public CustomerRecordType(ICrmAddin addin) : base(addin, nameof(CustomerRecordType).Replace("RecordType", ""), "Customer", true)
        {          
            PropertyToGuidMap = new Dictionary<string, string>
            {
                ["customerName"] = "CustomerName",
                ["officePhone"] = "OfficePhone"
            };
        }
    }
}
