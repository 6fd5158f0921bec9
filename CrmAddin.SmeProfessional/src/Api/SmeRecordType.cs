/*
 * Shared base for SME record types: a subclass names its API endpoint and the response key of its
 * list, and ListAsync fetches one page through the add-in's SmeRestClient and turns each JSON row
 * into an AddressBookRecord. Before conversion each row gets a propertyaddresses array built from
 * a caller-supplied property cache. This lets the descriptor definitions read phones, emails,
 * contact addresses and linked property addresses from the same object.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmeProfessional.Api
{
    internal abstract class SmeRecordType : CrmRecordType
    {
        /// <summary>
        /// Key under the response's "value" object that holds the array of rows, such as "tenants".
        /// </summary>
        protected abstract string ListResponseDataProperty { get; }

        /// <summary>
        /// Relative API path used for list requests and, through IdFormat, for record ids.
        /// </summary>
        protected abstract string EntityApiEndPoint { get; }

        /// <summary>
        /// Extra street descriptors cloned from Street under new names, so that the second to
        /// fourth address lines can be kept as separate fields.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static readonly AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 3");
        internal static readonly AddressBookFieldDescriptor Street4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 4");

        /// <summary>
        /// Used only by the propertyaddresses definitions, for a linked property's flat number.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor FlatNumber = AddressBookFieldDescriptor.Street.CloneWithNewName("Flat Number");

        /// <summary>
        /// For example, the endpoint "tenant" gives the format "tenant/{0}".
        /// </summary>
        protected override string IdFormat => EntityApiEndPoint + "/{0}";

        // Records come in through the cursor only; the add-in offers no live search.
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotSupportedException();

        /// <summary>
        /// Each definition pairs a JSONPath selector over a row with expressions for a field id and
        /// a field value, plus a base descriptor that gives the field's kind. Both address sources
        /// build ids from the element's type field with the same suffixes, such as Street, Street2,
        /// City, State and PostalCode. The property source reads street_number_house_name, street,
        /// town_or_city and area where the contact source reads the address lines, town and county.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition()
            {
                // Phone ids embed the element's type and take its number as the value, and emails
                // follow the same pattern with address.
                AbfdIdExpression = "Phone_@(path:{type})",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.contact.phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Email_@(path:{type})",
                AbfValueExpression = "@(path:{address})",
                Selector = "$.contact.email_addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Email
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Street",
                AbfValueExpression = "@(path:{address_line_one})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Street
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Street2",
                AbfValueExpression = "@(path:{address_line_two})",
                Selector = "$.addresses[*]",
                BaseDescriptor = Street2
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Street3",
                AbfValueExpression = "@(path:{address_line_three})",
                Selector = "$.addresses[*]",
                BaseDescriptor = Street3
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Street4",
                AbfValueExpression = "@(path:{address_line_four})",
                Selector = "$.addresses[*]",
                BaseDescriptor = Street4
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})City",
                AbfValueExpression = "@(path:{town})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.City
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})State",
                AbfValueExpression = "@(path:{county})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.State
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})PostalCode",
                AbfValueExpression = "@(path:{postcode})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.PostalCode
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Country",
                AbfValueExpression = "@(path:{country})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Country
            },

            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Street",
                AbfValueExpression = "@(path:{street_number_house_name})",
                Selector = "$.propertyaddresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Street
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})Street2",
                AbfValueExpression = "@(path:{street})",
                Selector = "$.propertyaddresses[*]",
                BaseDescriptor = Street2
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})FlatNumber",
                AbfValueExpression = "@(path:{flat_number})",
                Selector = "$.propertyaddresses[*]",
                BaseDescriptor = FlatNumber
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})City",
                AbfValueExpression = "@(path:{town_or_city})",
                Selector = "$.propertyaddresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.City
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})State",
                AbfValueExpression = "@(path:{area})",
                Selector = "$.propertyaddresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.State
            },
            new DynamicDescriptorDefinition()
            {
                AbfdIdExpression = "Address@(path:{type})PostalCode",
                AbfValueExpression = "@(path:{postcode})",
                Selector = "$.propertyaddresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.PostalCode
            },
        };

        /// <summary>
        /// Passes id, name and canCreate through, and fixes the remaining base arguments to false,
        /// null and false for every SME type.
        /// </summary>
        public SmeRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate, false, null, false)
        {
        }

        /// <summary>
        /// propertyCache maps property id strings to property objects that hold an "address"
        /// object, and is only read here. The result has one record per row, in response order.
        /// </summary>
        internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize, Dictionary<string, JObject> propertyCache)
        {
            // Addin must be an SmeProfessionalAddin, otherwise the as-cast yields null and this
            // line throws.
            var response = await (Addin as SmeProfessionalAddin).Client.GetList(EntityApiEndPoint, pageNumber, pageSize).ConfigureAwait(false);
            // When the list key is missing, the result is an empty JArray, so the method returns
            // an empty array instead of failing.
            var data = (JArray)response["value"][ListResponseDataProperty] ?? new JArray();

            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                List<Task> tasks = new List<Task>();

                // Cast<JObject> throws on any row that is not a JSON object.
                foreach (var obj in data.Cast<JObject>())
                {
                    var propertyAddresses = new JArray();

                    // A row without properties still gets an empty propertyaddresses array.
                    if (obj["properties"] != null)
                    {
                        foreach (var row in obj["properties"])
                        {
                            // Linked ids missing from the cache are skipped: a row linking "7" and
                            // "9" with only "7" cached gets one property address.
                            if (propertyCache.TryGetValue((string)row["id"], out var property))
                            {
                                propertyAddresses.Add(property["address"]);
                            }
                        }
                    }

                    // Written onto the row itself, where the "$.propertyaddresses[*]" selectors
                    // look, because without it property addresses would never reach the record.
                    obj["propertyaddresses"] = propertyAddresses;

                    // Conversion is inherited from CrmRecordType and sees the row with the added
                    // property addresses.
                    var abr = GetAddressBookRecordFromJson(obj);

                    results.Add(abr);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);

                return results.ToArray();
            }
        }
    }
}
