/*
 * Describes the contractor record type for the base record type class: the API endpoint, the JSON
 * list property, paired maps between API properties and address-book fields, and a single required
 * field, the company name.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal class ContractorRecordType : SmeRecordType
    {
        internal static string SingularName { get; } = "Contractor";

        /// <summary>
        /// Yields "Contractors", the name listed in SupportedRecordTypeNames and matched
        /// case-insensitively when the add-in builds its enabled record types.
        /// </summary>
        internal static string PluralName => SingularName + "s";

        protected override string ListResponseDataProperty { get; } = "contractors";
        protected override string EntityApiEndPoint { get; } = "contractor";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { "contact_name",            AddressBookFieldDescriptor.CompanyName },
            { "name",                    AddressBookFieldDescriptor.ContactName }            
        };
        /// <summary>
        /// Holds the same two pairs as PropertyToDescriptorMap in the opposite direction, so an
        /// edit to one map has to be made in the other as well.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            { AddressBookFieldDescriptor.CompanyName, "contact_name" },
            { AddressBookFieldDescriptor.ContactName,                    "name" }
        };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[]
        {
            AddressBookFieldDescriptor.CompanyName
        };

        public ContractorRecordType(ICrmAddin addin) : base(addin, "Contractor", "Contractor", true)
        {
        }
    }
}
