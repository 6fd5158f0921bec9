/*
 * Describes how company customers from the "customers/companies" endpoint map into address-book
 * fields and back, using the same overrides the base SimProRecordType takes from every record
 * type. CompanyName, Phone, AltPhone and Email are top-level properties here, unlike the
 * contractor type, which reads its contact details from a nested object. Both the Address and
 * BillingAddress objects feed the Street, City, State, PostalCode and Country descriptors. The
 * reverse map keeps only the billing paths for those five, so Street resolves to
 * "BillingAddress.Address" even when the value was read from "Address.Address". CustomerType fills
 * ContactType when reading, but the reverse map has no ContactType entry, so that descriptor has
 * no path back to the service. No ContactName is mapped in either direction. AltPhone, written
 * without the AddressBookFieldDescriptor prefix, is a member reached through the base class
 * hierarchy.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SimPro.Api
{
    /// <summary>
    /// Maps service company-customer fields, taken from the "customers/companies" endpoint.
    /// </summary>
    internal class CustomerCompanyRecordType : SimProRecordType
    {
        /// <summary>
        /// The same string is passed to the base constructor for both of its name arguments, and
        /// PluralName is built from it.
        /// </summary>
        internal static string SingularName => "CustomerCompany";
        /// <summary>
        /// Appends "s" to SingularName to form the plural label.
        /// </summary>
        internal static string PluralName => $"{SingularName}s";

        /// <summary>
        /// A two-segment path, with companies placed under customers, in contrast to the single
        /// "contractors" segment used by the contractor type.
        /// </summary>
        public override string EntityApiEndPoint => "customers/companies";
        /// <summary>
        /// The street and location descriptors appear twice, once for Address and once for
        /// BillingAddress, so either nested object fills the same fields; which one wins when both
        /// are present depends on the order the base class applies them.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(CrmAddin.SimPro.Api.Property.CustomerType), AddressBookFieldDescriptor.ContactType },
            { nameof(CrmAddin.SimPro.Api.Property.CompanyName), AddressBookFieldDescriptor.CompanyName },
            { nameof(CrmAddin.SimPro.Api.Property.Phone), AddressBookFieldDescriptor.Phone },
            { nameof(CrmAddin.SimPro.Api.Property.AltPhone), AltPhone },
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
        /// Indexer syntax lets a key be set twice without throwing; the later BillingAddress
        /// entries replace the Address ones, so location fields map back to the billing address.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            [AddressBookFieldDescriptor.CompanyName] = nameof(CrmAddin.SimPro.Api.Property.CompanyName),
            [AddressBookFieldDescriptor.Phone] = nameof(CrmAddin.SimPro.Api.Property.Phone),
            [AltPhone] = nameof(CrmAddin.SimPro.Api.Property.AltPhone),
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
        /// <summary>
        /// Empty, so company customers get no descriptors beyond the fixed entries in the two maps.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() { };

        /// <summary>
        /// CompanyName is required, as it is the name field this type maps.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.CompanyName };

        /// <summary>
        /// Passes the addin through unchanged, SingularName for both name arguments, and true as
        /// the last flag, where ContractorRecordType passes false; the base class decides what that
        /// flag controls.
        /// </summary>
        public CustomerCompanyRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
        {

        }


    }
}
