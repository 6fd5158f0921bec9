/*
 * Describes the Otys candidate record: which model methods to call, which JSON fields to request,
 * and how they map to address book fields. Fixed fields map both ways through the two
 * dictionaries. Phone and address values come from dynamic descriptor definitions.
 * GetJsonFromAddressBookRecord rebuilds the phone list on top of the base output.
 * GetSearchConditions turns phone, name and email search input into LIKE conditions, which
 * OtysRecordType.SearchAsync joins with AND.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Otys.Api
{
    class CandidateRecordType : OtysRecordType
    {
        internal static string SingularName { get { return "Candidate"; } }
        internal static string PluralName { get { return SingularName + "s"; } }
        public override string modelNameList { get { return "Otys.Services.CandidateService.getListEx"; } }
        public override string modelNameAdd { get { return "Otys.Services.CandidateService.add"; } }
        public override string photoName { get { return "CandidatePhoto"; } }

        /// <summary>
        /// Projection sent as the "what" parameter of every list request, so only these fields come
        /// back. A nested object limits the Person fields in the same way.
        /// </summary>
        public override object DefaultFields
        {
            get => new
            {
                uid = 1,
                Person= new
                {
                    firstName = 1,
                    lastName = 1,
                    emailPrimary = 1,
                    photoFileName = 1,
                    PhoneNumbers = 1
                },
                website = 1,
                Addresses = 1
            };
        }

        protected override string IdProperty => "uid";

        /// <summary>
        /// Maps JSON paths read from a result to descriptors, using a dot to step into the Person
        /// object. The photo file name becomes the Picture field, which OtysRecordType turns into
        /// an image download.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "Person.firstName" , AddressBookFieldDescriptor.FirstName },
            { "Person.lastName" , AddressBookFieldDescriptor.LastName },
            { "website" , AddressBookFieldDescriptor.Website },
            { "Person.emailPrimary" , AddressBookFieldDescriptor.Email },
            { "Person.photoFileName" , AddressBookFieldDescriptor.Picture }
        };

        /// <summary>
        /// Reverse map used when building JSON from a record. Picture has no entry here, unlike the
        /// map above.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "Person.firstName" },
            { AddressBookFieldDescriptor.LastName, "Person.lastName" },
            { AddressBookFieldDescriptor.Website, "website" },
            { AddressBookFieldDescriptor.Email, "Person.emailPrimary" },
        };

        /// <summary>
        /// Phone and address values do not use the fixed maps. Each entry selects the elements
        /// matched by Selector and names its field from the element's type, under the listed base
        /// descriptor. For example, each element of Person.PhoneNumbers yields one Phone-based
        /// field.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Phone_@(path:{type})",
                AbfValueExpression = "@(path:{phoneNumber})",
                Selector = "$.Person.PhoneNumbers.*",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{type})Street",
                AbfValueExpression = "@(path:{address})",
                Selector = "$.Addresses.*",
                BaseDescriptor = AddressBookFieldDescriptor.Street,
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{type})City",
                AbfValueExpression = "@(path:{city})",
                Selector = "$.Addresses.*",
                BaseDescriptor = AddressBookFieldDescriptor.City,
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{type})State",
                AbfValueExpression = "@(path:{state})",
                Selector = "$.Addresses.*",
                BaseDescriptor = AddressBookFieldDescriptor.State,
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{type})PostalCode",
                AbfValueExpression = "@(path:{postcode})",
                Selector = "$.Addresses.*",
                BaseDescriptor = AddressBookFieldDescriptor.PostalCode,
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address@(path:{type})Country",
                AbfValueExpression = "@(path:{country})",
                Selector = "$.Addresses.*",
                BaseDescriptor = AddressBookFieldDescriptor.Country,
            }
        };

        /// <summary>
        /// Replaces the ContactName requirement from OtysRecordType with first and last name.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        /// <summary>
        /// Id and name are both "Candidate", and creating records is allowed.
        /// </summary>
        public CandidateRecordType(ICrmAddin addin) : base(addin, "Candidate", "Candidate", true)
        {
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            // AddPersonPhones writes into json["Person"], so this relies on the base output
            // holding a Person object.
            var json = base.GetJsonFromAddressBookRecord(abr);
            AddPersonPhones(json, abr);
            return json;
        }

        /// <summary>
        /// Each field that is filled adds its own condition. An empty SearchParameters gives an
        /// empty list.
        /// </summary>
        public override List<JsonRpc.Condition> GetSearchConditions(SearchParameters searchParameters)
        {
            var conditions = new List<JsonRpc.Condition>();
            // Leading wildcard only, so this is a suffix match on the mobile field. Digits
            // "612345678" match a stored "+31612345678".
            if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.SearchDigits))
            {
                conditions.Add(new JsonRpc.ConditionItem(
                    field: "Person.phoneMobile",
                    operation: "LIKE",
                    value: "%" + searchParameters.TelephoneNumber.SearchDigits
                ));
            }
            if (searchParameters.Names?.Length > 0)
            {
                // Exactly two names are read as first name then last name, and both must match.
                // These two values are not trimmed.
                if (searchParameters.Names.Length == 2)
                {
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
                    // Any other count means each non-empty, trimmed name may match either first or
                    // last name. ["Jan"] gives firstName LIKE %Jan% OR lastName LIKE %Jan%. If
                    // every name is blank, an OR list with no items is still added.
                    var nameOrCondition = new JsonRpc.ConditionList
                    {
                        type = "OR"
                    };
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
                    conditions.Add(nameOrCondition);
                }
            }
            // Contains match on the primary email address.
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                conditions.Add(new JsonRpc.ConditionItem(
                    field: "Person.emailPrimary",
                    operation: "LIKE",
                    value: "%" + searchParameters.EmailAddress + "%"
                ));
            }
            return conditions;
        }
    }
}
