/*
 * Describes the employee record type, whose records carry a single Name mapped to the company-name
 * descriptor rather than separate first and last names. Phone, fax, cell phone and email are read
 * from the nested PrimaryContact object and the postal fields from the nested Address object, each
 * as a dotted path. The reverse map uses Add-style initializers with one entry per descriptor, so
 * it is an exact inverse of the forward map.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    internal class EmployeeRecordType : SimProRecordType
    {
        internal static string SingularName => "Employee";
        /// <summary>
        /// Yields "Employees".
        /// </summary>
        internal static string PluralName => $"{SingularName}s";

        public override string EntityApiEndPoint => "employees";
        /// <summary>
        /// Work phone here is PrimaryContact.WorkPhone, whereas the contact type reads WorkPhone at
        /// the top level; both map to the same descriptor.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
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
        /// Repeating a descriptor in this initializer would throw ArgumentException on
        /// construction, since the braces call Dictionary.Add.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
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
        /// No dynamic descriptors are defined for employees.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() { };

        /// <summary>
        /// Company name alone is required, matching the Name mapping; no person-name descriptor is
        /// mapped for employees.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.CompanyName };

        /// <summary>
        /// Passes false as the last base-constructor argument, where the contact and customer types
        /// pass true.
        /// </summary>
        public EmployeeRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, false)
        {

        }


    }
}
