/*
 * Describes TOPdesk persons, read from the "persons" endpoint in pages of 5000, as address book
 * records with optional related data types. The read map turns person JSON into fields and the
 * write map gives the property for each field. First and last name are required.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk.Api
{
    internal class PersonRecordType : TopdeskRecordType
    {
        internal static string SingularName => "Person";
        internal static string PluralName => "People";

        public override string EntityApiEndPoint => "persons";
        public override int ApiPageSize => 5000;

        /// <summary>
        /// Two properties feed Department: the linked department's name and the free-text
        /// "departmentFree". The "id" key fills Picture. When that field has the image type and a
        /// non-empty string value, TopdeskRecordType replaces it with an avatar download for this
        /// id.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            
            new()
                {
                    { "branch.name", AddressBookFieldDescriptor.CompanyName },
                    { "city", AddressBookFieldDescriptor.City },
                    { "department.name", AddressBookFieldDescriptor.Department },
                    { "departmentFree", AddressBookFieldDescriptor.Department },
                    { "dynamicName", AddressBookFieldDescriptor.ContactName },
                    { "email", AddressBookFieldDescriptor.Email },
                    { "fax", Fax },
                    { "jobTitle", AddressBookFieldDescriptor.JobTitle },
                    { "mobileNumber", Mobile },
                    { "phoneNumber", AddressBookFieldDescriptor.Phone },
                    { "id", AddressBookFieldDescriptor.Picture },
                };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new()
                {
                    { AddressBookFieldDescriptor.FirstName, "firstName" },
                    { AddressBookFieldDescriptor.LastName, "surName" },
                    { AddressBookFieldDescriptor.Email, "email" },
                    { Fax, "fax" },
                    { AddressBookFieldDescriptor.JobTitle, "jobTitle" },
                    { Mobile, "mobileNumber" },
                    { AddressBookFieldDescriptor.Phone, "phoneNumber" },
                };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            {
                AddressBookFieldDescriptor.FirstName,
                AddressBookFieldDescriptor.LastName,
            };
        /// <summary>
        /// Related types are passed on to the base class, unlike the branch and operator types,
        /// which pass none.
        /// </summary>
        public PersonRecordType(ICrmAddin addin, RelatedDataRecordType[] relatedTypes = null)
        : base(addin, SingularName, SingularName, false, relatedTypes)
        {
        }
    }
}
