/*
 * Describes the employee record type: it is searched at Search/Employees and identified by
 * employeeId. First and last name, phone, cell phone, email and municipality are mapped to address
 * book fields, and first and last name are required.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.TempWorks.Api
{
    internal class EmployeeRecordType : TempWorksRecordType
    {
        protected override string IdProperty => "employeeId";
        protected override int originTypeId => 1;

        internal static string SingularName { get; } = "Employee";
        internal static string PluralName { get; } = SingularName + "s";
        protected override string EntityApiEndPoint => "Search/Employees";
        /// <summary>
        /// municipality is the only property mapped to the City field; the Contact and Customer
        /// types do not map City.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {                
                ["firstName"] = AddressBookFieldDescriptor.FirstName,
                ["lastName"] = AddressBookFieldDescriptor.LastName,
                ["phoneNumber"] = AddressBookFieldDescriptor.Phone,
                ["cellPhoneNumber"] = CellPhone,
                ["emailAddress"] = AddressBookFieldDescriptor.Email,
                ["municipality"] = AddressBookFieldDescriptor.City,
            };
        /// <summary>
        /// Mirrors PropertyToDescriptorMap exactly, so each of the six fields maps back to the same
        /// API property.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
              new Dictionary<AddressBookFieldDescriptor, string>
              {
                  [AddressBookFieldDescriptor.FirstName] = "firstName",
                  [AddressBookFieldDescriptor.LastName] = "lastName",
                  [AddressBookFieldDescriptor.Phone] = "phoneNumber",
                  [CellPhone] = "cellPhoneNumber",
                  [AddressBookFieldDescriptor.Email] = "emailAddress",
                  [AddressBookFieldDescriptor.City] = "municipality",
              };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,

        };

        /// <summary>
        /// Covers more properties than the descriptor maps, since employeeid and lastmodified
        /// appear only here. Keys are compared case-sensitively, so "employeeid" is a different key
        /// from the IdProperty value "employeeId".
        /// </summary>
        public override Dictionary<string, string> PropertyToGuidMap { get; set; } = new Dictionary<string, string>
        {
            ["employeeid"] = "EmployeeID",
            ["firstName"] = "firstname",
            ["lastName"] = "lastname",
            ["phoneNumber"] = "PhoneNumber",
            ["cellPhoneNumber"] = "CellPhone",
            ["emailAddress"] = "Email",
            ["lastmodified"] = "LastModified",
        };
        /// <summary>
        /// Both the derived name argument and the literal argument are "Employee".
        /// </summary>
        public EmployeeRecordType(ICrmAddin addin) : base(addin, nameof(EmployeeRecordType).Replace("RecordType", ""), "Employee", true) { }
    
    }
}
