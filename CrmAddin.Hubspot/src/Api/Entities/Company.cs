/*
 * Describes the HubSpot companies object for the add-in and turns address-book search parameters
 * into HubSpot search filter groups. The constructor sets the record type, with whichever related
 * record types the add-in has defined, and maps HubSpot property names to address-book fields.
 * GetSearchFilterGroups first builds groups from the telephone number, or one empty group when
 * there is none. It then appends name, city and other-word filters to each group that still holds
 * fewer than three filters. Other words double the groups: each group is cloned to search website,
 * while the original searches description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Hubspot.Api.Entities
{
    internal class Company : HubspotEntity
    {
        internal override string LastModifiedDatePropertyName => "hs_lastmodifieddate";
        internal override string ObjectName => "companies";
        internal override string AssociationName => "company";

        internal Company(HubspotAddin addin)
        {
            Addin = addin;
            // Related record types whose definitions are null on the add-in are dropped, so only
            // configured relations are listed.
            RecordType = new AddressBookRecordType(
                addin,
                "Companies",
                "Company",
                true,
                false,
                (new[]
                {
                    addin.RelatedCallDef?.RecordType,
                    addin.RelatedCompanyDef?.RecordType,
                    addin.RelatedContactDef?.RecordType,
                    addin.RelatedDealDef?.RecordType,
                    addin.RelatedEmailDef?.RecordType,
                    addin.RelatedMeetingDef?.RecordType,
                    addin.RelatedNoteDef?.RecordType,
                    addin.RelatedTaskDef?.RecordType,
                    addin.RelatedTicketDef?.RecordType
                }).Where(t => t != null).ToArray(),
                false
            );

            // Each Property links a HubSpot property name to an address-book field; type accepts
            // only the listed values, and address2 is a second street field sharing the Street
            // ordinal.
            Properties = new[]
            {
                new Property("type", AddressBookFieldDescriptor.ContactType, new[] { "PROSPECT", "PARTNER", "RESELLER", "VENDOR", "OTHER" }),
                new Property("address", AddressBookFieldDescriptor.Street),
                new Property("city", AddressBookFieldDescriptor.City),
                new Property("state", AddressBookFieldDescriptor.State),
                new Property("zip", AddressBookFieldDescriptor.PostalCode),
                new Property("country", AddressBookFieldDescriptor.Country),
                new Property("address2", new AddressBookFieldDescriptor("street2", FieldType.String, FieldWellKnownName.Street, "Street 2", AddressBookFieldDescriptor.Street.Ordinal)),
                new Property("description", AddressBookFieldDescriptor.Notes),
                new Property("name", AddressBookFieldDescriptor.CompanyName),
                new Property("phone", AddressBookFieldDescriptor.Phone),
                new Property("website", AddressBookFieldDescriptor.Website)
            };
        }

        private static string[] TokenizeTel(string displayTel)
        {
            // Splits on runs of digits and drops every separator: "12 (34) 567 8901" gives 12, 34,
            // 567, 8901, and text without digits gives an empty array.
            return (from Match m in Regex.Matches(displayTel, @"\d{1,}", RegexOptions.Compiled) select m.Value).ToArray();
        }

        internal override IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search)
        {
            // An email search yields no groups at all, so no company query is built from it.
            if (!string.IsNullOrEmpty(search.EmailAddress))
                //Email not supported...
                return Enumerable.Empty<FilterGroup>();


            var filterGroups = new List<FilterGroup>();

            // Global search has no TelephoneNumber => TelNo search.
            if (search.TelephoneNumber != null)
            {
                // Take tokens starting from the end, length pyramid order.
                string[] origTokens = TokenizeTel(search.TelephoneNumber.DisplayTel);
                // Reversing first makes the stable length sort prefer later tokens among equals:
                // 8901, 567, 34, 12 keeps that order, and the first three, 8901, 567 and 34,
                // become contains filters in one group.
                string[] tokens = Enumerable.Reverse(origTokens)
                    .OrderByDescending(token => token.Length)
                    .Take(3)
                    .ToArray();

                filterGroups.Add(new FilterGroup(
                    tokens.Select(t => new Filter("phone", Filter.SearchOperator.Contains, t))
                ));

                // Fallback to all, if we split by tokens.
                if (tokens.Length > 1)
                {
                    // A second group searches all digits run together, here "12345678901", and is
                    // added only when the number split into more than one token.
                    filterGroups.Add(new FilterGroup(
                        new Filter("phone", Filter.SearchOperator.Contains, string.Join("", origTokens))
                    ));
                }

                // We are using contains, so we don't care whether the leading country phone code is omitted.
                // Check whether we search in the same area (same country phone code).
                if (search.TelephoneNumber.Area.Country != null && search.TelephoneNumber.Area.Country.PhoneCode == search.TelephoneNumber.FormattingArea.Country?.PhoneCode)
                {
                    // Local tel numbers might have the STD access with a leading zero.
                    string leading = search.TelephoneNumber.Area.Country.StdAccess + search.TelephoneNumber.Area.Code;
                    // With StdAccess "0" and area code 34, leading is "034"; a first token of 034
                    // becomes 34 with the country phone code put in front. The tokens and groups
                    // below are rebuilt from origTokens whether or not this rewrite happened.
                    if (origTokens[0] == leading)
                    {
                        // Exchange it with the country.
                        origTokens[0] = origTokens[0].Substring(search.TelephoneNumber.Area.Country.StdAccess.Length);
                        origTokens = new[] { search.TelephoneNumber.Area.Country.PhoneCode }.Concat(origTokens).ToArray();
                    }

                    tokens = Enumerable.Reverse(origTokens)
                        .OrderByDescending(token => token.Length)
                        .Take(3)
                        .ToArray();

                    filterGroups.Add(new FilterGroup(
                        tokens.Select(t => new Filter("phone", Filter.SearchOperator.Contains, t))
                    ));

                    if (origTokens.Length > 1)
                    {
                        filterGroups.Add(new FilterGroup(
                            new Filter("phone", Filter.SearchOperator.Contains, string.Join("", origTokens))
                        ));
                    }
                }

                if (Addin.Settings.UseInefficientCompanyTelSearch)
                {
                    // HAS_PROPERTY with no value matches any company that has a phone, so only the
                    // name, city or other filters appended later narrow this group.
                    filterGroups.Add(new FilterGroup(new Filter("phone", Filter.SearchOperator.HasProperty, null)));
                }
            }
            else
            {
                // Without a number, one empty group gives the name, place and other filters below
                // somewhere to be added.
                filterGroups.Add(new FilterGroup(Enumerable.Empty<Filter>()));
            }

            if (search.Names?.Any(n => !string.IsNullOrEmpty(n)) == true)
            {
                // All entries are joined into one phrase, empty ones included; groups already
                // holding three filters are left unchanged.
                string searchPhrase = string.Join(" ", search.Names);
                foreach (var _ in filterGroups.Where(fg => fg.Count < 3))
                {
                    _.Add(new Filter("name", Filter.SearchOperator.Contains, searchPhrase));
                }
            }

            if (search.Places?.Any(p => !string.IsNullOrEmpty(p)) == true)
            {
                string searchPhrase = string.Join(" ", search.Places);

                foreach (FilterGroup _ in filterGroups.Where(fg => fg.Count < 3))
                {
                    _.Add(new Filter("city", Filter.SearchOperator.Contains, searchPhrase));
                }
            }


            if (search.Others?.Any(w => !string.IsNullOrEmpty(w)) == true)
            {
                string searchPhrase = string.Join(" ", search.Others);
                // ToArray snapshots the groups because the loop adds clones to the same list,
                // which would otherwise make the enumeration throw.
                foreach (FilterGroup _ in filterGroups.Where(fg => fg.Count < 3).ToArray())
                {
                    // The clone copies each filter into a new Filter, so adding website to it
                    // leaves the original group untouched; the original gets description instead,
                    // and the two groups are alternatives.
                    var clone = new FilterGroup(_.Filters.Select(f => new Filter(f.PropertyName, f.Operator, f.Value)));

                    clone.Add(new Filter("website", Filter.SearchOperator.Contains, searchPhrase));
                    filterGroups.Add(clone);
                    _.Add(new Filter("description", Filter.SearchOperator.Contains, searchPhrase));
                }
            }


            return filterGroups;
        }
    }
}
