/*
 * Describes how contractor records from the service's "contractors" endpoint translate into
 * address-book fields and back. Two hand-kept dictionaries pair service property paths with
 * address-book descriptors, one for reading and one for writing, and the base SimProRecordType
 * receives them through overrides together with the endpoint, the required descriptors and the
 * dynamic-descriptor list. In a dotted path the part before the dot names a nested object and the
 * part after it names a field inside that object. For example, "Address.Address" reads the street
 * from a field called Address inside the Address object and fills the Street descriptor. WorkPhone
 * and CellPhone are written without the AddressBookFieldDescriptor prefix, so they are members
 * reached through the base class hierarchy rather than constants of that type. Both maps hold the
 * same eleven pairs, so each descriptor reads from and writes to one path.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    /// <summary>
    /// Maps service contractor fields to address-book fields; phones and email are read from the
    /// nested primary contact.
    /// </summary>
    internal class ContractorRecordType : SimProRecordType
    {
        /// <summary>
        /// The same string is passed to the base constructor for both of its name arguments, and
        /// PluralName is built from it.
        /// </summary>
        internal static string SingularName => "Contractor";
        /// <summary>
        /// Appends "s" to SingularName, so "Contractor" gives "Contractors".
        /// </summary>
        internal static string PluralName => $"{SingularName}s";

        /// <summary>
        /// The resource segment for this type's requests, a single segment here, while company
        /// customers use the two-segment "customers/companies".
        /// </summary>
        public override string EntityApiEndPoint => "contractors";
        /// <summary>
        /// Dotted keys such as "PrimaryContact.Email" name a field inside a nested object of the
        /// service record.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(CrmAddin.SimPro.Api.Property.ContactName), AddressBookFieldDescriptor.ContactName },
            { nameof(CrmAddin.SimPro.Api.Property.Name), AddressBookFieldDescriptor.CompanyName },
            { $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.WorkPhone)}", WorkPhone },
            { $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.Fax)}", AddressBookFieldDescriptor.Fax },
            { $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.CellPhone)}", CellPhone },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Address)}", AddressBookFieldDescriptor.Street },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.City)}", AddressBookFieldDescriptor.City },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.State)}", AddressBookFieldDescriptor.State },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.PostalCode)}", AddressBookFieldDescriptor.PostalCode },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Country)}", AddressBookFieldDescriptor.Country },
            { $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.Email)}", AddressBookFieldDescriptor.Email },
        };
        /// <summary>
        /// Each descriptor must map back to the same dotted path used above, so both maps change
        /// together.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            { AddressBookFieldDescriptor.ContactName, nameof(CrmAddin.SimPro.Api.Property.ContactName) },
            { AddressBookFieldDescriptor.CompanyName, nameof(CrmAddin.SimPro.Api.Property.Name) },
            { WorkPhone, $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.WorkPhone)}" },
            { AddressBookFieldDescriptor.Fax, $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.Fax)}" },
            { CellPhone, $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.CellPhone)}" },
            { AddressBookFieldDescriptor.Street, $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Address)}" },
            { AddressBookFieldDescriptor.City, $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.City)}" },
            { AddressBookFieldDescriptor.State, $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.State)}" },
            { AddressBookFieldDescriptor.PostalCode, $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.PostalCode)}" },
            { AddressBookFieldDescriptor.Country, $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Country)}" },
            { AddressBookFieldDescriptor.Email, $"{nameof(CrmAddin.SimPro.Api.Property.PrimaryContact)}.{nameof(CrmAddin.SimPro.Api.Property.Email)}" },
        };
        /// <summary>
        /// Empty, so contractors get no descriptors beyond the eleven fixed pairs in the two maps.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() { };

        /// <summary>
        /// Only the company name is required, since a contractor is a company rather than a person.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.CompanyName };

        /// <summary>
        /// Passes the addin through unchanged, SingularName for both name arguments, and false as
        /// the last flag, where CustomerCompanyRecordType passes true.
        /// </summary>
        public ContractorRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, false)
        {

        }


    }
}
