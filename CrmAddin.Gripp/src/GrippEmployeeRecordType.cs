/*
 * Maps Gripp employee records to and from address book records, for a type with a single address
 * book. Employees carry a private email, a mobile number and a full postal address. The department
 * is both read and written through department.searchname. The two maps mirror each other, so each
 * field read from Gripp is written back under the same property. The email and address search
 * fields are fixed here, and they override whatever the base constructor derives from the map.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    internal class GrippEmployeeRecordType : GrippRecordType
    {
        public GrippEmployeeRecordType(GrippAddin addin)
            : base(addin, "employee", SingularName, supportsMultipleAddressBooks: false, alwaysFetchDetails: false) { }

        /// <summary>
        /// This has no setter or initializer, so it stays false for employees.
        /// </summary>
        public override bool SupportsCreatePhoneActivity { get; }

        internal static string SingularName => "Employee";
        internal static string PluralName => SingularName + "s";
        /// <summary>
        /// Private email, mobile and the second address line reuse the Email, Phone and Street
        /// descriptors under new names.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Private_Email = AddressBookFieldDescriptor.Email.CloneWithNewName("Private Email");
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2");

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "firstname", AddressBookFieldDescriptor.FirstName },
            { "lastname", AddressBookFieldDescriptor.LastName },
            { "email", AddressBookFieldDescriptor.Email },
            { "emailprivate", Private_Email },
            { "notes", AddressBookFieldDescriptor.Notes },
            { "phone", AddressBookFieldDescriptor.Phone },
            { "mobile", Mobile },
            { "streetnumber", AddressBookFieldDescriptor.Building },
            { "street", AddressBookFieldDescriptor.Street },
            { "adresline2", Line_2 },
            { "zipcode", AddressBookFieldDescriptor.PostalCode },
            { "city", AddressBookFieldDescriptor.City },
            { "country", AddressBookFieldDescriptor.Country },
            { "function", AddressBookFieldDescriptor.JobTitle },
            { "department.searchname", AddressBookFieldDescriptor.Department }
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "firstname" },
            { AddressBookFieldDescriptor.LastName, "lastname" },
            { AddressBookFieldDescriptor.Email, "email" },
            { Private_Email, "emailprivate" },
            { AddressBookFieldDescriptor.Notes, "notes" },
            { AddressBookFieldDescriptor.Phone, "phone" },
            { Mobile, "mobile" },
            { AddressBookFieldDescriptor.Building, "streetnumber" },
            { AddressBookFieldDescriptor.Street, "street" },
            { Line_2, "adresline2" },
            { AddressBookFieldDescriptor.PostalCode, "zipcode" },
            { AddressBookFieldDescriptor.City, "city" },
            { AddressBookFieldDescriptor.Country, "country" },
            { AddressBookFieldDescriptor.JobTitle, "function" },
            { AddressBookFieldDescriptor.Department, "department.searchname" }
        };

        /// <summary>
        /// Employees have no required fields.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { };

        /// <summary>
        /// With two email fields, SearchAsync sends one request per field instead of a single
        /// combined search, and it skips all later terms.
        /// </summary>
        protected override string[] EmailFieldNames { get; } = new[] { "email", "emailprivate" };
        /// <summary>
        /// With six address fields, a place search sends one request per field and uses only the
        /// longest place term.
        /// </summary>
        protected override string[] AddressFieldNames { get; } = new[] { "streetnumber", "street", "adresline2", "city", "zipcode", "country" };
    }
}
