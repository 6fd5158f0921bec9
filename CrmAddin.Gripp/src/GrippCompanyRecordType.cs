/*
 * Describes the Gripp "company" entity for the address book. It maps API properties to
 * address-book field descriptors in both directions and lists the required fields and the address
 * and other property groups, which are used by the GrippRecordType overrides. The two maps are not
 * mirror images: firstname and lastname are only written, and relationtype.searchname is only
 * read, into the contact type. Creation is allowed, and the required-field rule accepts either a
 * company name or a last name.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Gripp
{
    internal class GrippCompanyRecordType : GrippRecordType
    {
        internal static string SingularName => "Company";
        internal static string PluralName => "Companies";

        /// <summary>
        /// New descriptors cloned from Street and Phone. The same static instances are keys in both
        /// maps, so they must be reused and not recreated.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2");
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// Maps incoming API properties to fields. The relation type's search name fills
        /// ContactType, and nothing maps it back.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["visitingaddress_streetnumber"] = AddressBookFieldDescriptor.Building,
            ["visitingaddress_street"] = AddressBookFieldDescriptor.Street,
            ["visitingaddress_addressline2"] = Line_2,
            ["visitingaddress_city"] = AddressBookFieldDescriptor.City,
            ["visitingaddress_zipcode"] = AddressBookFieldDescriptor.PostalCode,
            ["visitingaddress_country"] = AddressBookFieldDescriptor.Country,
            ["companyname"] = AddressBookFieldDescriptor.CompanyName,
            ["email"] = AddressBookFieldDescriptor.Email,
            ["phone"] = AddressBookFieldDescriptor.Phone,
            ["mobile"] = Mobile,
            ["notes"] = AddressBookFieldDescriptor.Notes,
            ["website"] = AddressBookFieldDescriptor.Website,
            ["relationtype.searchname"] = AddressBookFieldDescriptor.ContactType,
        };

        /// <summary>
        /// Maps fields to outgoing API properties. It includes firstname and lastname, which have
        /// no incoming entry.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.Building] = "visitingaddress_streetnumber",
            [AddressBookFieldDescriptor.Street] = "visitingaddress_street",
            [Line_2] = "visitingaddress_addressline2",
            [AddressBookFieldDescriptor.City] = "visitingaddress_city",
            [AddressBookFieldDescriptor.PostalCode] = "visitingaddress_zipcode",
            [AddressBookFieldDescriptor.Country] = "visitingaddress_country",
            [AddressBookFieldDescriptor.FirstName] = "firstname",
            [AddressBookFieldDescriptor.LastName] = "lastname",
            [AddressBookFieldDescriptor.CompanyName] = "companyname",
            [AddressBookFieldDescriptor.Email] = "email",
            [AddressBookFieldDescriptor.Phone] = "phone",
            [Mobile] = "mobile",
            [AddressBookFieldDescriptor.Notes] = "notes",
            [AddressBookFieldDescriptor.Website] = "website"
        };

        /// <summary>
        /// Names both fields, but EnsureRequiredFieldsAreSet below accepts a record that has only
        /// one of them.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.LastName,
            AddressBookFieldDescriptor.CompanyName
        };

        protected override string[] OtherFieldNames { get; } = new string[] {
            "notes",
            "website"
        };

        protected override string[] AddressFieldNames { get; } = new string[] {
            "visitingaddress_streetnumber",
            "visitingaddress_street",
            "visitingaddress_addressline2",
            "visitingaddress_city",
            "visitingaddress_zipcode",
            "visitingaddress_country"
        };

        protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlags { get; } =
            AddressBookRecordExtensions.NameMatchFlags.CompanyName | AddressBookRecordExtensions.NameMatchFlags.All;

        /// <summary>
        /// "company" is the API entity id, and the same value is the first segment of the ids built
        /// for these records.
        /// </summary>
        internal GrippCompanyRecordType(GrippAddin addin)
            : base(addin, "company", SingularName, supportsAdd: true)
        { }

        /// <summary>
        /// Throws only when both fields are empty. A record with only a last name passes, and Save
        /// then marks it as PRIVATEPERSON.
        /// </summary>
        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            if (string.IsNullOrEmpty(abr.CompanyName) && string.IsNullOrEmpty(abr.LastName))
                throw new ArgumentException("Either the Company Name or the Last Name field requires a value.");
        }
    }
}
