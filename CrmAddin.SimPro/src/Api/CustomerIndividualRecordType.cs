/*
 * Describes the individual-customer record type: its endpoint, the two-way mapping between
 * customer property paths and address-book field descriptors, and first and last name as required
 * fields. Nested values are keyed by dotted paths such as Address.City or BillingAddress.City, so
 * the site address and the billing address both feed the same Street, City, State, PostalCode and
 * Country descriptors. The reverse map is built with index assignments, and that decides which of
 * the two paths each address descriptor finally points to.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    internal class CustomerIndividualRecordType : SimProRecordType
    {
        internal static string SingularName => "CustomerIndividual";
        /// <summary>
        /// Yields "CustomerIndividuals".
        /// </summary>
        internal static string PluralName => $"{SingularName}s";

        /// <summary>
        /// A two-segment relative endpoint, unlike the single-segment endpoints of the contact and
        /// employee types.
        /// </summary>
        public override string EntityApiEndPoint => "customers/individuals";
        /// <summary>
        /// Each nested key joins two Property names with a dot; Address.Address is built from the
        /// Address name twice and names the street line inside the Address object. Two keys may
        /// share a descriptor because the keys themselves differ, so both Address.City and
        /// BillingAddress.City give City. CustomerType and CompanyName have no entry in the reverse
        /// map below.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(CrmAddin.SimPro.Api.Property.CustomerType), AddressBookFieldDescriptor.ContactType },
            { nameof(CrmAddin.SimPro.Api.Property.Title), AddressBookFieldDescriptor.Title },
            { nameof(CrmAddin.SimPro.Api.Property.GivenName), AddressBookFieldDescriptor.FirstName },
            { nameof(CrmAddin.SimPro.Api.Property.FamilyName), AddressBookFieldDescriptor.LastName },
            { nameof(CrmAddin.SimPro.Api.Property.CompanyName), AddressBookFieldDescriptor.CompanyName },
            { nameof(CrmAddin.SimPro.Api.Property.Phone), AddressBookFieldDescriptor.Phone },
            { nameof(CrmAddin.SimPro.Api.Property.AltPhone), AltPhone },
            { nameof(CrmAddin.SimPro.Api.Property.CellPhone), CellPhone },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Address)}", AddressBookFieldDescriptor.Street },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.City)}", AddressBookFieldDescriptor.City },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.State)}", AddressBookFieldDescriptor.State },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.PostalCode)}", AddressBookFieldDescriptor.PostalCode },
            { $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Country)}", AddressBookFieldDescriptor.Country },
            { $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.Address)}", AddressBookFieldDescriptor.Street },
            { $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.City)}", AddressBookFieldDescriptor.City },
            { $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.State)}", AddressBookFieldDescriptor.State },
            { $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.PostalCode)}", AddressBookFieldDescriptor.PostalCode },
            { $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.Country)}", AddressBookFieldDescriptor.Country },
            { nameof(CrmAddin.SimPro.Api.Property.Email), AddressBookFieldDescriptor.Email },
        };
        /// <summary>
        /// Index initializers assign rather than add, so the BillingAddress lines overwrite the
        /// Address lines set just above them for Street, City, State, PostalCode and Country. The
        /// finished map therefore points those five descriptors at BillingAddress paths, e.g. City
        /// gives BillingAddress.City. With the brace-and-Add form used in the other record types,
        /// these repeated keys would throw ArgumentException when the instance is created.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.Title] = nameof(CrmAddin.SimPro.Api.Property.Title),
            [AddressBookFieldDescriptor.FirstName] = nameof(CrmAddin.SimPro.Api.Property.GivenName),
            [AddressBookFieldDescriptor.LastName] = nameof(CrmAddin.SimPro.Api.Property.FamilyName),
            [AddressBookFieldDescriptor.Phone] = nameof(CrmAddin.SimPro.Api.Property.Phone),
            [AltPhone] = nameof(CrmAddin.SimPro.Api.Property.AltPhone),
            [CellPhone] = nameof(CrmAddin.SimPro.Api.Property.CellPhone),
            [AddressBookFieldDescriptor.Street] = $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Address)}",
            [AddressBookFieldDescriptor.City] = $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.City)}",
            [AddressBookFieldDescriptor.State] = $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.State)}",
            [AddressBookFieldDescriptor.PostalCode] = $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.PostalCode)}",
            [AddressBookFieldDescriptor.Country] = $"{nameof(CrmAddin.SimPro.Api.Property.Address)}.{nameof(CrmAddin.SimPro.Api.Property.Country)}",
            [AddressBookFieldDescriptor.Street] = $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.Address)}",
            [AddressBookFieldDescriptor.City] = $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.City)}",
            [AddressBookFieldDescriptor.State] = $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.State)}",
            [AddressBookFieldDescriptor.PostalCode] = $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.PostalCode)}",
            [AddressBookFieldDescriptor.Country] = $"{nameof(CrmAddin.SimPro.Api.Property.BillingAddress)}.{nameof(CrmAddin.SimPro.Api.Property.Country)}",
            [AddressBookFieldDescriptor.Email] = nameof(CrmAddin.SimPro.Api.Property.Email),
        };
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() { };

        /// <summary>
        /// Same required pair as the contact type; company name is mapped forward but not required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        /// <summary>
        /// Passes the singular name as both name arguments and true as the last argument, as the
        /// contact type does.
        /// </summary>
        public CustomerIndividualRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
        {

        }


    }
}
