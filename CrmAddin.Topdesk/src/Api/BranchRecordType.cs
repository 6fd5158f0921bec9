/*
 * Describes TOPdesk branches as a record type that cannot create records or phone activities. JSON
 * properties fetched from the "branches" endpoint are turned into address book fields, and a
 * smaller reverse map gives the property for each field. The base class builds the query field
 * list from the keys of the first map. The cursor reads the page size to decide when to stop
 * paging.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk.Api
{
    internal class BranchRecordType : TopdeskRecordType
    {
        internal static string SingularName => "Branch";
        internal static string PluralName => "Branches";

        public override string EntityApiEndPoint => "branches";
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;
        /// <summary>
        /// With zero, the cursor leaves its paging loop after the first page, so only one page of
        /// branches is ever requested.
        /// </summary>
        public override int ApiPageSize => 0;

        /// <summary>
        /// The street address and the postal address both map onto the same country, county,
        /// postcode and city descriptors. For the query, these dotted keys shrink to "address" and
        /// "postalAddress", and each is requested once.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new()
                {
                    { "name", AddressBookFieldDescriptor.CompanyName },
                    { "email", AddressBookFieldDescriptor.Email },
                    { "website", AddressBookFieldDescriptor.Website },
                    { "phone", AddressBookFieldDescriptor.Phone },
                    { "fax", Fax },
                    { "branchType", AddressBookFieldDescriptor.ContactType },
                    { "address.country.name", AddressBookFieldDescriptor.Country },
                    { "address.county", AddressBookFieldDescriptor.County },
                    { "address.postcode", AddressBookFieldDescriptor.PostalCode },
                    { "address.city", AddressBookFieldDescriptor.City },
                    { "postalAddress.country.name", AddressBookFieldDescriptor.Country },
                    { "postalAddress.county", AddressBookFieldDescriptor.County },
                    { "postalAddress.postcode", AddressBookFieldDescriptor.PostalCode },
                    { "postalAddress.city", AddressBookFieldDescriptor.City }
                };

        /// <summary>
        /// Only the name and contact channels map back to a property; branch type and the address
        /// fields have no entry in this direction.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new()
                {
                    { AddressBookFieldDescriptor.CompanyName, "name" },
                    { AddressBookFieldDescriptor.Email, "email" },
                    {AddressBookFieldDescriptor.Website, "website"},
                    { AddressBookFieldDescriptor.Phone, "phone" },
                    { Fax, "fax" },
                };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            {
                AddressBookFieldDescriptor.CompanyName
            };
        public BranchRecordType(ICrmAddin addin)
        : base(addin, SingularName, SingularName, false)
        {
        }
    }
}
