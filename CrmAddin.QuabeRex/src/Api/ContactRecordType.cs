/*
 * Read-only record type for contacts attached to a relationship. It maps API property names to
 * address-book fields, and the base class reverses that map for writing.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class ContactRecordType : QuabeRexRecordType
    {
        /// <summary>
        /// Also used as the type's id and display name in the constructor.
        /// </summary>
        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";
        protected override string IdProperty => "contact_id";
        /// <summary>
        /// With the id "Contact" the format is "Contact/{0}", so a contact_id of 42 becomes
        /// "Contact/42".
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";

        /// <summary>
        /// Adds middle name and fax, which the individual and company write maps lack.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "forename", AddressBookFieldDescriptor.FirstName },
            { "middle_name", MiddleName },
            { "surname", AddressBookFieldDescriptor.LastName },
            { "telephone_number", AddressBookFieldDescriptor.Phone },
            { "mobile_number", Mobile },
            { "fax_number", AddressBookFieldDescriptor.Fax },
            { "telephone_number_2", Phone2 },
            { "email_address", AddressBookFieldDescriptor.Email },
        };

        /// <summary>
        /// canCreate is false, so this type only reads contacts.
        /// </summary>
        public ContactRecordType(ICrmAddin addin) 
            : base(addin, 
                "Contact", 
                "Contact",
                canCreate: false,
                relatedDataRecordTypes: null)
        {
        }
    }
}
