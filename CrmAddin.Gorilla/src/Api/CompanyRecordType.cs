/*
 * Describes companies: the mapping between company JSON properties and address book fields, the
 * required company name, and the path used to list them. The cursor lists companies from
 * "companies" and, for each one, also pages through that company's contacts using the company's
 * "id" property. The JSON carries a plain, a billing and a shipping copy of most address parts,
 * and all three feed the same descriptors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal class CompanyRecordType : GorillaRecordType
    {
        protected override string IdProperty => "userid";

        public override bool SupportsCreatePhoneActivityAndShow =>false;

        internal static string SingularName => "Company";
        internal static string PluralName => "Companies";

        protected override string IdFormat => $"{Id}/{{0}}";
        public override string EntityApiEndPoint => "companies";

        /// <summary>
        /// Several JSON names point at one descriptor; for example city, billing_city and
        /// shipping_city all map to City. The keys stay unique, so the dictionary builds.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new
        Dictionary<string, AddressBookFieldDescriptor>
        {
            { "name", AddressBookFieldDescriptor.CompanyName },
            { "phonenumber", AddressBookFieldDescriptor.Phone },
            { "city", AddressBookFieldDescriptor.City },
            { "state", AddressBookFieldDescriptor.State },
            { "zip", AddressBookFieldDescriptor.PostalCode },
            { "country_short_name", AddressBookFieldDescriptor.Country },
            { "billing_street", AddressBookFieldDescriptor.Street },
            { "billing_city", AddressBookFieldDescriptor.City },
            { "billing_state", AddressBookFieldDescriptor.State },
            { "billing_zip", AddressBookFieldDescriptor.PostalCode },
            { "billing_country", AddressBookFieldDescriptor.Country },
            { "shipping_street", AddressBookFieldDescriptor.Street },
            { "shipping_city", AddressBookFieldDescriptor.City },
            { "shipping_state", AddressBookFieldDescriptor.State },
            { "shipping_zip", AddressBookFieldDescriptor.PostalCode },
            { "shipping_country", AddressBookFieldDescriptor.Country },
            { "website", AddressBookFieldDescriptor.Website }
        };

        /// <summary>
        /// Indexer initialisers assign in order, so a repeated descriptor keeps its last value.
        /// City is set to "city", then "billing_city", then "shipping_city", and ends as
        /// "shipping_city". Street, State, PostalCode and Country likewise end on their shipping
        /// names, which leaves eight entries. Add-style braces here would throw on the first
        /// duplicate key.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new
        Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.CompanyName] = "name",
            [AddressBookFieldDescriptor.Phone] = "phonenumber",
            [AddressBookFieldDescriptor.City] = "city",
            [AddressBookFieldDescriptor.State] = "state",
            [AddressBookFieldDescriptor.PostalCode] = "zip",
            [AddressBookFieldDescriptor.Country] = "country_short_name",
            [AddressBookFieldDescriptor.Street] = "billing_street",
            [AddressBookFieldDescriptor.City] = "billing_city",
            [AddressBookFieldDescriptor.State] = "billing_state",
            [AddressBookFieldDescriptor.PostalCode] = "billing_zip",
            [AddressBookFieldDescriptor.Country] = "billing_country",
            [AddressBookFieldDescriptor.Street] = "shipping_street",
            [AddressBookFieldDescriptor.City] = "shipping_city",
            [AddressBookFieldDescriptor.State] = "shipping_state",
            [AddressBookFieldDescriptor.PostalCode] = "shipping_zip",
            [AddressBookFieldDescriptor.Country] = "shipping_country",
            [AddressBookFieldDescriptor.Website] = "website"
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
            AddressBookFieldDescriptor.CompanyName
        };

        /// <summary>
        /// The cursor checks rt.Id against "Company" to decide whether to load contacts, so this id
        /// must stay in step with that check.
        /// </summary>
        public CompanyRecordType(GorillaAddin addin) : base(addin, "Company", "Company", false)
        {

        }

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotImplementedException();
    }
}
