/*
 * Describes customer contact records for the shared getListEx list, get and search logic in
 * OtysRecordType. DefaultFields picks what the service returns, PropertyToDescriptorMap and the
 * dynamic phone definition turn each returned object into address book fields, and
 * DescriptorToPropertyMap plus AddPersonPhones build the JSON sent back. GetSearchConditions turns
 * search parameters into the condition items that SearchAsync wraps in its AND list. The photoName
 * value goes into the download URL built for image fields.
 */
using IXRIRIX.Common.CrmAddin;
using System.Collections.Generic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Otys.Api
{
    class RelationContactRecordType : OtysRecordType
    {
        internal static string SingularName { get { return "Customer Contact"; } }
        /// <summary>
        /// Appends "s" to the singular name, giving "Customer Contacts".
        /// </summary>
        internal static string PluralName { get { return SingularName + "s"; } }
        public override string modelNameList { get { return "Otys.Services.RelationContactService.getListEx"; } }
        public override string modelNameAdd { get { return "Otys.Services.RelationContactService.add"; } }
        public override string photoName { get { return "RelationContactPhoto"; } }

        /// <summary>
        /// Includes relation and relationId so the company can be shown with the contact.
        /// </summary>
        public override object DefaultFields
        {
            // Returns a new anonymous object on each read, which the shared code sends as the what
            // parameter of every list, get and search call. The nested Person object selects
            // fields inside Person, which the maps below reach through dotted paths.
            get => new
            {
                uid = 1,
                relation = 1,
                relationId = 1,
                Person = new
                {
                    firstName = 1,
                    lastName = 1,
                    emailPrimary = 1,
                    photoFileName = 1,
                    PhoneNumbers = 1,
                    AddressPrimary = 1
                }
            };
        }

        /// <summary>
        /// The same uid is the field GetAsync matches with EQ, so a record's id can be passed
        /// straight back to fetch it.
        /// </summary>
        protected override string IdProperty => "uid";

        /// <summary>
        /// Address parts come only from the primary address; there is no street mapping here.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "relation" , AddressBookFieldDescriptor.CompanyName },
            { "Person.firstName" , AddressBookFieldDescriptor.FirstName },
            { "Person.lastName" , AddressBookFieldDescriptor.LastName },
            { "Person.AddressPrimary.city" , AddressBookFieldDescriptor.City },
            { "Person.AddressPrimary.postcode" , AddressBookFieldDescriptor.PostalCode },
            { "Person.AddressPrimary.stateProvinceName" , AddressBookFieldDescriptor.State },
            { "Person.AddressPrimary.country" , AddressBookFieldDescriptor.Country },
            { "Person.emailPrimary" , AddressBookFieldDescriptor.Email },
            { "Person.photoFileName" , AddressBookFieldDescriptor.Picture }
        };

        /// <summary>
        /// Only company, names and e-mail are written back; address and picture are read-only.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "relation" },
            { AddressBookFieldDescriptor.FirstName, "Person.firstName" },
            { AddressBookFieldDescriptor.LastName, "Person.lastName" },
            { AddressBookFieldDescriptor.Email, "Person.emailPrimary" },
        };

        /// <summary>
        /// Phones have no entry in the property map. They are read here from every child of
        /// Person.PhoneNumbers, each based on the Phone descriptor, with the id drawn from the
        /// entry's type and the value drawn from its phoneNumber.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Phone_@(path:{type})",
                AbfValueExpression = "@(path:{phoneNumber})",
                Selector = "$.Person.PhoneNumbers.*",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
            }
        };

        /// <summary>
        /// Both first and last name are required, replacing the base ContactName requirement.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        /// <summary>
        /// Id and name are both "CustomerContact", while the display names use "Customer Contact".
        /// </summary>
        public RelationContactRecordType(ICrmAddin addin) : base(addin, "CustomerContact", "CustomerContact", true)
        {
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);
            // Must run after the base call, because AddPersonPhones writes into the Person object
            // that the base JSON has to contain already. It is also the only place phones are
            // written, since DescriptorToPropertyMap has no phone entry.
            AddPersonPhones(json, abr);
            return json;
        }

        public override List<JsonRpc.Condition> GetSearchConditions(SearchParameters searchParameters)
        {
            var conditions = new List<JsonRpc.Condition>();
            // Matches numbers ending with the searched digits, and only in the mobile field.
            if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.SearchDigits))
            {
                // Only a leading wildcard is added, so digits "612345" give the pattern "%612345".
                conditions.Add(new JsonRpc.ConditionItem(
                    field: "Person.phoneMobile",
                    operation: "LIKE",
                    value: "%" + searchParameters.TelephoneNumber.SearchDigits
                ));
            }
            // The null-conditional makes a null Names array skip name matching, just like an empty
            // one.
            if (searchParameters.Names?.Length > 0)
            {
                // Two names are treated as first and last name, both required to match.
                if (searchParameters.Names.Length == 2)
                {
                    // Here the two names are used as given, without the trimming or empty-name
                    // skipping of the other branch. For example, ["Ann", "Lee"] needs firstName
                    // LIKE "%Ann%" and lastName LIKE "%Lee%".
                    conditions.Add(new JsonRpc.ConditionItem(
                        field: "Person.firstName",
                        operation: "LIKE",
                        value: "%" + searchParameters.Names[0] + "%"
                    ));
                    conditions.Add(new JsonRpc.ConditionItem(
                        field: "Person.lastName",
                        operation: "LIKE",
                        value: "%" + searchParameters.Names[1] + "%"
                    ));
                }
                else
                {
                    // Otherwise any single trimmed name matching either name field is enough.
                    var nameOrCondition = new JsonRpc.ConditionList
                    {
                        type = "OR"
                    };
                    // Each remaining name adds two OR items, so three names give six. If every
                    // name is empty after trimming, the OR list is still added with no items.
                    foreach (string name in searchParameters.Names.SelectNonEmptyAndTrim())
                    {
                        nameOrCondition.items.Add(new JsonRpc.ConditionItem(
                            field: "Person.firstName",
                            operation: "LIKE",
                            value: "%" + name + "%"
                        ));
                        nameOrCondition.items.Add(new JsonRpc.ConditionItem(
                            field: "Person.lastName",
                            operation: "LIKE",
                            value: "%" + name + "%"
                        ));
                    }
                    // The OR group becomes a single item of the outer AND list, so it still has to
                    // match together with any phone or e-mail condition.
                    conditions.Add(nameOrCondition);
                }
            }
            // The e-mail is wrapped in wildcards on both sides, so part of an address is enough to
            // match.
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                conditions.Add(new JsonRpc.ConditionItem(
                    field: "Person.emailPrimary",
                    operation: "LIKE",
                    value: "%" + searchParameters.EmailAddress + "%"
                ));
            }
            // Can be empty when no criterion is set. SearchAsync still sends it as an AND list
            // with a limit of 100.
            return conditions;
        }
    }
}
