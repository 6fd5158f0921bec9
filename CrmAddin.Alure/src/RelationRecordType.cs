/*
 * Turns relation records from the Alure CRM's JSON into address book records, and searches for
 * them. The property maps, dynamic descriptor definitions and FieldList describe to the inherited
 * CrmRecordType logic how a relation's JSON becomes record fields. GetAbrIdFromJson builds a
 * composite record id from the type's Id, the relation number and the first phone number.
 * SearchAsync either looks up one relation by that composite id or builds a filter expression from
 * the search parameters. It then sends the filter through the add-in's client, converts each
 * returned object with GetAddressBookRecordFromJson and keeps only records that pass
 * MatchesSearchParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Alure.Api
{
    internal class RelationRecordType : CrmRecordType
    {

        internal static string SingularName => "Relation" ;
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Comma-separated fields requested on every list call. It names each JSON property that
        /// the maps and dynamic definitions below read, so a property added there must also be
        /// added here.
        /// </summary>
        public string FieldList = "relationNumber,compositeName,relationTypeDescription,website,emailAddresses,addresses,phoneNumbers";

        protected override string IdProperty => "relationNumber";
        /// <summary>
        /// Composite id layout of the type's Id, the relation number and the phone number, joined
        /// by slashes.
        /// </summary>
        protected override string IdFormat => base.Id + "/" + "{0}" + "/" + "{1}";
        public override string GetAbrIdFromJson(JObject json)
        {
            var id = (string)json[IdProperty];
            // Only the first phone number becomes part of the id. With relationNumber 42 and no
            // phone numbers, String.Format renders the null telephone as empty, giving Id +
            // "/42/".
            var telephone = (string)json.SelectToken("$.phoneNumbers[0].phoneNumber");
            // A relation without relationNumber gets no id at all.
            return id == null ? null : String.Format(IdFormat, id, telephone);
        }

        /// <summary>
        /// Plain top-level JSON properties that map one-to-one onto address book fields.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["compositeName"] = AddressBookFieldDescriptor.CompanyName,
            ["relationTypeDescription"] = AddressBookFieldDescriptor.ContactType,
            ["website"] = AddressBookFieldDescriptor.Website
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
        };

    

        /// <summary>
        /// Each definition expands one JSON array into one field per selected element. The field id
        /// is built from the element's index (phones, emails) or from its addressType (address
        /// parts). The value is read from the named sub-property of that element.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
                    new DynamicDescriptorDefinition
                {
                    AbfdIdExpression = "Phone_@(index)",
                    AbfValueExpression = "@(path:{phoneNumber})",
                    Selector = "$.phoneNumbers[*]",
                    BaseDescriptor = AddressBookFieldDescriptor.Phone
                },
            new DynamicDescriptorDefinition
                {
                    AbfdIdExpression = "Email_@(index)",
                    AbfValueExpression = "@(path:{address})",
                    Selector = "$.emailAddresses[*]",
                    BaseDescriptor = AddressBookFieldDescriptor.Email
                },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address_@(path:{addressType})_Number",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Building
            },

            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address_@(path:{addressType})_Street",
                AbfValueExpression = "@(path:{street})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Street
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address_@(path:{addressType})_Country",
                AbfValueExpression = "@(path:{country})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Country
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address_@(path:{addressType})_City",
                AbfValueExpression = "@(path:{city})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.City
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Address_@(path:{addressType})_PostalCode",
                AbfValueExpression = "@(path:{postCode})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.PostalCode
            },
          
         };

        /// <summary>
        /// Empty array, so no descriptor is demanded of a record.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { };


        public RelationRecordType(ICrmAddin addin) : base(addin, "Relation", SingularName, false, false)
        {
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted filter literal, e.g. O'Brien
        /// becomes O''Brien. A null value stays null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value?.Replace("'", "''");
        }


        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = this.Addin as AlureAddin;

            // A non-empty Id means a lookup by composite id; otherwise the other parameters drive
            // a filter search.
            if (!String.IsNullOrEmpty(searchParameters.Id) )
            {
                // Ordinal prefix check, so ids produced by other record types yield no results
                // instead of a bad query.
                if (!searchParameters.Id.StartsWith(this.Id + "/", StringComparison.Ordinal))
                {
                    return Enumerable.Empty<AddressBookRecord>();   // not related to this search addin, ignore
                }

                // Takes the segment after the first slash, which is the relation number when
                // this.Id contains no slash. For example, Id + "/42/555" gives relationNumber =
                // '42'.
                var filterobj = new { filter = "relationNumber = '" + EscapeFilterValue(searchParameters.Id.Split('/')[1]) + "'", fieldlist = FieldList }; 

                var relations = (await addin.Client.ListAsync(this.Id, "1", JObject.FromObject(filterobj)).ConfigureAwait(false));

                // The null-conditional makes a null response compare false, so it returns an empty
                // result just like an empty list does.
                if (relations?.Count > 0)
                {
                    return new[] { GetAddressBookRecordFromJson(relations[0] as JObject) };
                }else
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }
        
            }
            else
            {
                List<AddressBookRecord> results = new List<AddressBookRecord>();

                // conditions
                string filter = "";

                // Matches the phone against either the search digits or the dial string. Every
                // condition group ends with " and ", which is trimmed at the end.
                if (!String.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
                {
                    filter = filter + "( phoneNumbers.phoneNumber='" + EscapeFilterValue(searchParameters.TelephoneNumber?.SearchDigits) + "' or phoneNumbers.phoneNumber='" + EscapeFilterValue(searchParameters.TelephoneNumber?.DialString) + "' ) and ";
                }

                if (!String.IsNullOrWhiteSpace(searchParameters.EmailAddress))
                {
                    filter = filter + "emailAddresses.address='" + EscapeFilterValue(searchParameters.EmailAddress) + "' and ";
                }

                // Name terms are OR-ed inside one parenthesised group.
                if (searchParameters.Names.SelectNonEmptyAndTrim().Count() > 0)  // there are contacts to search by 
                {

                    filter += " ( ";

                    foreach (string name in searchParameters.Names.SelectNonEmptyAndTrim())
                    {
                        filter = filter + "compositeName = '" + EscapeFilterValue(name) + "' or ";
                    }

               
                    // Also tries the whole name, plus the same name with a trailing space. For the
                    // names Jan and Smit, the group is compositeName = 'Jan' or 'Smit' or 'Jan
                    // Smit' or 'Jan Smit '.
                    filter = filter + "compositeName = '" + EscapeFilterValue(String.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim())) + "' or ";
                    filter = filter + "compositeName = '" + EscapeFilterValue(String.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim())) + " ' or ";
                    
                    // Removes the last dangling " or " so the group closes validly.
                    if (filter.EndsWith(" or "))
                    {
                        filter = filter.Substring(0, filter.Length - 4);
                    }

                    filter += " ) and ";
                }


                // Each place word is OR-ed against six address fields, so any single field equal
                // to any word matches.
                if (searchParameters.Places.SelectNonEmptyAndTrim().Count() > 0)   // there are strings to find in the address
                {
                    filter += " ( ";

                    foreach (string word in searchParameters.Places.SelectNonEmptyAndTrim())
                    {
                        var value = EscapeFilterValue(word);
                        filter = filter + "addresses.street = '" + value + "'  or addresses.postCode = '" + value + "'  or addresses.city = '" + value + "' or addresses.country = '" + value + "' or addresses.numberAddition = '" + value + "' or addresses.number = '" + value + "' or ";
                    }

                    if (filter.EndsWith(" or "))
                    {
                        filter = filter.Substring(0, filter.Length - 4);
                    }

                    filter += " ) and ";
                }

                // Drops the final " and ". When no criteria were given, the filter ends up as an
                // empty string.
                if (filter.EndsWith(" and "))
                {
                    filter = filter.Substring(0, filter.Length - 5);
                }

                var filterobj = new { filter = filter, fieldlist = FieldList };

                var relations = (await addin.Client.ListAsync(this.Id, "1", JObject.FromObject(filterobj)).ConfigureAwait(false));

                foreach (JObject relation in relations.Cast<JObject>())
                {
                    var abr = GetAddressBookRecordFromJson(relation);

                    // The server filter is only a coarse pre-selection; each record is checked
                    // again locally, with names allowed to be split and non-surname matches
                    // accepted.
                    if (abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.SplitNames | AddressBookRecordExtensions.NameMatchFlags.AllowNonSurnames))
                    {
                        // Skips records whose Id was already added. Relations that share a
                        // relation number and first phone number therefore appear once, and the
                        // first one is kept.
                        if (results.FirstOrDefault(x => x.Id == abr.Id) == null)
                        {
                            results.Add(abr);
                        }
                    }
                }

             

                return results;
            }
        }

    }
}
