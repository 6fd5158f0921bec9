/*
 * Describes user records at the "users" endpoint, mapping name, job title, phone, mobile and email
 * from fixed JSON paths. It keeps the base default of no searching, so only ID-based lookups are
 * not rejected outright.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class UserRecordType : StreetRecordType
    {
        internal static string SingularName => "User";

        internal static string PluralName => SingularName + "s";

        public override string EntityApiEndPoint => "users";

        /// <summary>
        /// The mobile number maps to the base class Mobile clone, which keeps it separate from the
        /// main phone number.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "attributes.first_name", AddressBookFieldDescriptor.FirstName },
            { "attributes.last_name", AddressBookFieldDescriptor.LastName },
            { "attributes.job_title", AddressBookFieldDescriptor.JobTitle },
            { "attributes.telephone_number", AddressBookFieldDescriptor.Phone },
            { "attributes.mobile_number", StreetRecordType.Mobile },
            { "attributes.email_address", AddressBookFieldDescriptor.Email },
        };

        /// <summary>
        /// First and last name are the only fields listed as required for this type.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,
        };

        /// <summary>
        /// User record IDs take the form "User/&lt;remote id&gt;", and users cannot be created.
        /// </summary>
        public UserRecordType(ICrmAddin addin)
            : base(addin, "User", SingularName, false)
        {
        }
    }
}
