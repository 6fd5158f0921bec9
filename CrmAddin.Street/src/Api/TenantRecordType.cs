/*
 * Describes tenant records at the "tenants" endpoint, which support searching by phone or email.
 * Fixed JSON paths map name, title and up to four address lines plus country and postcode. Phone
 * numbers and email addresses come from arrays in the record, so two dynamic definitions produce
 * one field per array element.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class TenantRecordType : StreetRecordType
    {
        internal static string SingularName => "Tenant";

        internal static string PluralName => SingularName + "s";

        public override string EntityApiEndPoint => "tenants";

        /// <summary>
        /// Turning this on lets the base class SearchAsync run instead of throwing.
        /// </summary>
        public override bool SupportsSearching => true;

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "attributes.full_name", AddressBookFieldDescriptor.ContactName },
            { "attributes.title", AddressBookFieldDescriptor.Title },
            { "attributes.first_name", AddressBookFieldDescriptor.FirstName },
            { "attributes.last_name", AddressBookFieldDescriptor.LastName },
            { "attributes.address.line_1", AddressBookFieldDescriptor.Street },
            { "attributes.address.line_2", StreetRecordType.Street2 },
            { "attributes.address.line_3", StreetRecordType.Street3 },
            { "attributes.address.line_4", StreetRecordType.Street4 },
            { "attributes.address.country", AddressBookFieldDescriptor.Country },
            { "attributes.address.postcode", AddressBookFieldDescriptor.PostalCode },
        };

        /// <summary>
        /// Each definition selects every element of its array and names the field from the
        /// element's index plus a prefix. In this way several numbers or addresses become separate
        /// Phone or Email fields.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Phone_@(index)",
                AbfValueExpression = "@(path:{value})",
                Selector = "$.attributes.telephone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Email_@(index)",
                AbfValueExpression = "@(path:{value})",
                Selector = "$.attributes.email_addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Email,
            },
        };

        /// <summary>
        /// "Tenant" is the type ID used in record IDs such as "Tenant/42". The false argument means
        /// tenants cannot be created.
        /// </summary>
        public TenantRecordType(ICrmAddin addin)
            : base(addin, "Tenant", SingularName, false)
        {
        }
    }
}
