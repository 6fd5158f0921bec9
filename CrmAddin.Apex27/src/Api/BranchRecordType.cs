/*
 * Read-only pseudo record type for branches. It maps branch JSON onto company-style address fields
 * but has no reverse mapping. Branches cannot be created, shown or given phone activities, and
 * search always returns nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Apex27.Api
{
    /// <summary>
    /// Pseudo record type to persist setting and to prevent default mapping so that resulting AddressBookRecords are not cached event if the Branch entity is amended. Not searchable and marked as not showable. 
    /// </summary>
    internal class BranchRecordType : Apex27RecordType
    {
        /// <summary>
        /// Overrides the base, which allows showing records and creating phone activities.
        /// </summary>
        public override bool SupportsShowRecord => false;
        public override bool SupportsCreatePhoneActivity => false;
        internal static string SingularName => "Branch";
        /// <summary>
        /// Yields "Branches", so the endpoint segment is "branches".
        /// </summary>
        internal static string PluralName => $"{SingularName}es";
        public override string EntityApiEndPoint => PluralName.ToLower();
        public override bool SupportsDeltaCaching => false;

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["name"] = AddressBookFieldDescriptor.CompanyName,
            ["phone"] = AddressBookFieldDescriptor.Phone,
            ["fax"] = AddressBookFieldDescriptor.Fax,
            ["address1"] = AddressBookFieldDescriptor.Street,
            ["address2"] = Street2,
            ["city"] = AddressBookFieldDescriptor.City,
            ["county"] = AddressBookFieldDescriptor.State,
            ["postalCode"] = AddressBookFieldDescriptor.PostalCode,
            ["country"] = AddressBookFieldDescriptor.Country,
            ["email"] = AddressBookFieldDescriptor.Email,
        };

        /// <summary>
        /// Empty, unlike Contact's reverse map, so no field maps back to a branch property.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// Only the company name, mapped from "name", is required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.CompanyName };

        /// <summary>
        /// The final argument, false, marks branches as not creatable.
        /// </summary>
        public BranchRecordType(ICrmAddin addin) : base(addin, "Branch", "Branch", false)
        {
        }

        /// <summary>
        /// Ignores the search parameters, so branch records can only come from listing the
        /// endpoint.
        /// </summary>
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            return Task.FromResult(Enumerable.Empty<AddressBookRecord>());
        }
    }
}
