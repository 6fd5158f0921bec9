/*
 * Describes customer records in the Otys relation service: the list and add method names, the
 * fields to request, and tables that translate service properties and address-book field
 * descriptors in each direction. Addresses are not mapped one-to-one; each entry under Addresses
 * is expanded into street, city, state, postal code and country descriptors keyed by that entry's
 * type. GetSearchConditions turns a search request into LIKE conditions on phone, company name and
 * email.
 */
using System.Collections.Generic;
using CrmAddin.Otys.JsonRpc;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Otys.Api
{
    internal class RelationRecordType : OtysRecordType
    {
        internal static string SingularName { get { return "Customer"; } }
        internal static string PluralName { get { return SingularName + "s"; } }

        public override string modelNameList { get { return "Otys.Services.RelationService.getListEx"; } }
        public override string modelNameAdd { get { return "Otys.Services.RelationService.add"; } }
        public override string photoName { get { return "RelationLogo"; } }

        protected override string IdProperty { get { return "uid"; } }
        /// <summary>
        /// Lists uid, addresses and every property key of PropertyToDescriptorMap, each set to 1; a
        /// new anonymous object is built on every read.
        /// </summary>
        public override object DefaultFields { get { return new { uid = 1, relation = 1, addresses = 1, email = 1, phoneNumberMain = 1, phoneNumberFax = 1, logoFileName = 1, website = 1 }; } }

        /// <summary>
        /// logoFileName maps to Picture here, but DescriptorToPropertyMap below has no Picture
        /// entry, so Picture has no property to translate back to.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "relation", AddressBookFieldDescriptor.CompanyName },
                { "phoneNumberMain", AddressBookFieldDescriptor.Phone },
                { "phoneNumberFax", AddressBookFieldDescriptor.Fax },
                { "email", AddressBookFieldDescriptor.Email },
                { "website", AddressBookFieldDescriptor.Website },
                { "logoFileName", AddressBookFieldDescriptor.Picture },
            };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.CompanyName, "relation" },
                { AddressBookFieldDescriptor.Phone, "phoneNumberMain" },
                { AddressBookFieldDescriptor.Fax, "phoneNumberFax" },
                { AddressBookFieldDescriptor.Email, "email" },
                { AddressBookFieldDescriptor.Website, "website" },
            };

        /// <summary>
        /// Each definition selects every element of the Addresses array and builds a descriptor id
        /// by placing the element's type between "Address" and the part name, taking the value from
        /// the named member (address, city, state, postcode, country). One entry therefore yields
        /// up to five descriptors, and entries of different types stay apart.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
            {
                new DynamicDescriptorDefinition { AbfdIdExpression = "Address@(path:{type})Street", AbfValueExpression = "@(path:{address})", Selector = "$.Addresses.*", BaseDescriptor = AddressBookFieldDescriptor.Street },
                new DynamicDescriptorDefinition { AbfdIdExpression = "Address@(path:{type})City", AbfValueExpression = "@(path:{city})", Selector = "$.Addresses.*", BaseDescriptor = AddressBookFieldDescriptor.City },
                new DynamicDescriptorDefinition { AbfdIdExpression = "Address@(path:{type})State", AbfValueExpression = "@(path:{state})", Selector = "$.Addresses.*", BaseDescriptor = AddressBookFieldDescriptor.State },
                new DynamicDescriptorDefinition { AbfdIdExpression = "Address@(path:{type})PostalCode", AbfValueExpression = "@(path:{postcode})", Selector = "$.Addresses.*", BaseDescriptor = AddressBookFieldDescriptor.PostalCode },
                new DynamicDescriptorDefinition { AbfdIdExpression = "Address@(path:{type})Country", AbfValueExpression = "@(path:{country})", Selector = "$.Addresses.*", BaseDescriptor = AddressBookFieldDescriptor.Country },
            };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[] { AddressBookFieldDescriptor.CompanyName };

        public RelationRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
        {
        }


        /// <summary>
        /// Adds one condition per supplied criterion; with no phone digits, no non-empty names and
        /// no email the list comes back empty. Each value is wrapped in % wildcards, so
        /// SearchDigits "1234" becomes "%1234%" and matches any value containing those digits.
        /// </summary>
        public override List<Condition> GetSearchConditions(SearchParameters searchParameters)
        {
            var retval = new List<Condition>();
            if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.SearchDigits))
            {

                // Both phone fields sit in one OR list, so a number found in either the main or
                // the fax field satisfies this single condition.
                var phoneSearch = new ConditionList { type = "OR" };
                {
                    phoneSearch.items.Add(new ConditionItem("phoneNumberMain", "LIKE", $"%{searchParameters.TelephoneNumber.SearchDigits}%"));
                    phoneSearch.items.Add(new ConditionItem("phoneNumberFax", "LIKE", $"%{searchParameters.TelephoneNumber.SearchDigits}%"));
                }
                retval.Add(phoneSearch);
            }

            // Each non-empty name, trimmed, becomes its own condition: "North" and " South " add
            // "%North%" and "%South%".
            foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
            {
                retval.Add(new ConditionItem("relation", "LIKE", $"%{name}%"));
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                retval.Add(new ConditionItem("email", "LIKE", $"%{searchParameters.EmailAddress}%"));
            }

            return retval;

        }


    }
}
