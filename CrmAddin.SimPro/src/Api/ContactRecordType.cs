/*
 * Describes the contact record type for the shared record-type base: it names the API endpoint,
 * maps each contact property name to an address-book field descriptor and back, and requires a
 * first and last name. The two maps hold the same nine pairs in opposite directions, so a change
 * to one needs the matching change in the other.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    internal class ContactRecordType : SimProRecordType
    {
        internal static string SingularName => "Contact";
        /// <summary>
        /// Yields "Contacts" by appending an s to SingularName.
        /// </summary>
        internal static string PluralName => $"{SingularName}s";

        public override string EntityApiEndPoint => "contacts";
        /// <summary>
        /// Keys come from nameof on Property members, so renaming one of those members changes the
        /// key string. WorkPhone, CellPhone and AltPhone are unqualified and so resolve to members
        /// inherited from the base type.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(CrmAddin.SimPro.Api.Property.Title), AddressBookFieldDescriptor.Title },
            { nameof(CrmAddin.SimPro.Api.Property.GivenName), AddressBookFieldDescriptor.FirstName },
            { nameof(CrmAddin.SimPro.Api.Property.FamilyName), AddressBookFieldDescriptor.LastName },
            { nameof(CrmAddin.SimPro.Api.Property.WorkPhone), WorkPhone },
            { nameof(CrmAddin.SimPro.Api.Property.Fax), AddressBookFieldDescriptor.Fax },
            { nameof(CrmAddin.SimPro.Api.Property.CellPhone), CellPhone },
            { nameof(CrmAddin.SimPro.Api.Property.AltPhone), AltPhone },
            { nameof(CrmAddin.SimPro.Api.Property.Email), AddressBookFieldDescriptor.Email },
            { nameof(CrmAddin.SimPro.Api.Property.Notes), AddressBookFieldDescriptor.Notes },
        };
        /// <summary>
        /// Each descriptor appears exactly once, so this reverse lookup gives one property per
        /// field.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            { AddressBookFieldDescriptor.Title, nameof(CrmAddin.SimPro.Api.Property.Title) },
            { AddressBookFieldDescriptor.FirstName, nameof(CrmAddin.SimPro.Api.Property.GivenName) },
            { AddressBookFieldDescriptor.LastName, nameof(CrmAddin.SimPro.Api.Property.FamilyName) },
            { WorkPhone, nameof(CrmAddin.SimPro.Api.Property.WorkPhone) },
            { AddressBookFieldDescriptor.Fax, nameof(CrmAddin.SimPro.Api.Property.Fax) },
            { CellPhone, nameof(CrmAddin.SimPro.Api.Property.CellPhone) },
            { AltPhone, nameof(CrmAddin.SimPro.Api.Property.AltPhone) },
            { AddressBookFieldDescriptor.Email, nameof(CrmAddin.SimPro.Api.Property.Email) },
            { AddressBookFieldDescriptor.Notes, nameof(CrmAddin.SimPro.Api.Property.Notes) },
        };
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() { };

        /// <summary>
        /// Lists first and last name as the required descriptors; no other mapped field is listed.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        /// <summary>
        /// Passes the singular name for both name arguments and true as the last argument.
        /// </summary>
        public ContactRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
        {

        }

        
    }
}
