/*
 * Describes the HubSpot contacts object and builds its search filter groups from address-book
 * search parameters. The constructor sets the record type with the configured related types, which
 * do not include contacts, and maps HubSpot properties to address-book fields, with first and last
 * name read as one contact name. GetSearchFilterGroups starts with one group per phone property
 * searched, or a single empty group, then appends email, name, city and other-word filters to
 * groups holding fewer than three filters. Names and other words each clone groups to try two
 * field assignments.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Hubspot.Api.Entities
{
    internal class Contact : HubspotEntity
    {
        /// <summary>
        /// The last-modified property name differs from the one used for companies, which is
        /// hs_lastmodifieddate.
        /// </summary>
        internal override string LastModifiedDatePropertyName => "lastmodifieddate";
        internal override string ObjectName => "contacts";
        internal override string AssociationName => "contact";

        internal Contact(HubspotAddin addin)
        {
            Addin = addin;
            RecordType = new AddressBookRecordType(
                addin,
                "Contacts",
                "Contact",
                true,
                false,
                (new[]
                {
                    addin.RelatedCallDef?.RecordType,
                    addin.RelatedCompanyDef?.RecordType,
                    addin.RelatedDealDef?.RecordType,
                    addin.RelatedEmailDef?.RecordType,
                    addin.RelatedMeetingDef?.RecordType,
                    addin.RelatedNoteDef?.RecordType,
                    addin.RelatedTaskDef?.RecordType,
                    addin.RelatedTicketDef?.RecordType,
                }).Where(t => t != null).ToArray(),
                false
            );

            // associatedcompanyid is internal, so it yields no field when empty; mobile uses
            // int.MaxValue as its ordinal.
            Properties = new[]
            {
                new Property("phone", AddressBookFieldDescriptor.Phone),
                new Property("mobilephone", new AddressBookFieldDescriptor("mobile", FieldType.Telephone, FieldWellKnownName.Mobile, "Mobile", int.MaxValue)),
                new Property("company", AddressBookFieldDescriptor.CompanyName),
                new Property(new [] {"firstname", "lastname"}, AddressBookFieldDescriptor.ContactName),
                new Property("associatedcompanyid", new AddressBookFieldDescriptor("associatedcompanyid", FieldType.String, FieldWellKnownName.Unspecified, "Associated Company Id", int.MaxValue), true),
                new Property("email", AddressBookFieldDescriptor.Email),
                new Property("jobtitle", AddressBookFieldDescriptor.JobTitle),
                new Property("message", AddressBookFieldDescriptor.Notes),
                new Property("website", AddressBookFieldDescriptor.Website),
                new Property("address", AddressBookFieldDescriptor.Street),
                new Property("city", AddressBookFieldDescriptor.City),
                new Property("state", AddressBookFieldDescriptor.State),
                new Property("zip", AddressBookFieldDescriptor.PostalCode),
                new Property("country", AddressBookFieldDescriptor.Country),
            };
        }

        internal override IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search)
        {
            var filterGroups = new List<FilterGroup>();

            // Global search has no TelephoneNumber => TelNo search.
            if (search.TelephoneNumber != null)
            {
                // mobile? https://knowledge.hubspot.com/crm-setup/look-up-contacts-and-companies-using-the-internal-properties-of-phone-numbers
                string tel = search.TelephoneNumber.SearchDigits;
                filterGroups.Add(new FilterGroup(
                    new Filter("hs_searchable_calculated_phone_number", Filter.SearchOperator.Contains, tel)
                ));
                filterGroups.Add(new FilterGroup(
                    new Filter("hs_searchable_calculated_mobile_number", Filter.SearchOperator.Contains, tel)
                ));
            }
            else
            {
                filterGroups.Add(new FilterGroup(Enumerable.Empty<Filter>()));
            }

            // The email is added to each group with room, so with a number it is combined with
            // each phone group separately.
            if (!string.IsNullOrEmpty(search.EmailAddress))
            {
                foreach (var _ in filterGroups.Where(fg => fg.Count < 3))
                {
                    _.Add(new Filter("email", Filter.SearchOperator.Contains, search.EmailAddress));
                }
            }

            if (search.Names?.Any(n => !string.IsNullOrEmpty(n)) == true)
            {
                //firstname lastname
                string firstname = search.Names.Where(n => !string.IsNullOrEmpty(n)).FirstOrDefault();
                string lastname = string.Join(" ", search.Names.Where(n => !string.IsNullOrEmpty(n)).Skip(1));

                // Snapshotted with ToArray because clones are added to the list inside the loop.
                foreach (FilterGroup _ in filterGroups.Where(fg => fg.Count < 3).ToArray())
                {
                    //fill firstname
                    var clone = new FilterGroup(_.Filters.Select(f => new Filter(f.PropertyName, f.Operator, f.Value)));

                    // The clone tries first name then last name; lastname is skipped when empty or
                    // once the group reaches three filters, so a group already holding phone and
                    // email only gets firstname.
                    clone.Add(new Filter("firstname", Filter.SearchOperator.Contains, firstname));
                    if (clone.Count < 3 && !string.IsNullOrEmpty(lastname))
                    {
                        clone.Add(new Filter("lastname", Filter.SearchOperator.Contains, lastname));
                    }

                    filterGroups.Add(clone);


                    //fill lastname
                    _.Add(new Filter("lastname", Filter.SearchOperator.Contains, firstname));
                    if (_.Count < 3 && !string.IsNullOrEmpty(lastname))
                    {
                        _.Add(new Filter("firstname", Filter.SearchOperator.Contains, lastname));
                    }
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
                foreach (FilterGroup _ in filterGroups.Where(fg => fg.Count < 3).ToArray())
                {
                    // As for companies, the clone searches website and the original searches
                    // message for the same phrase.
                    var clone = new FilterGroup(_.Filters.Select(f => new Filter(f.PropertyName, f.Operator, f.Value)));
                    clone.Add(new Filter("website", Filter.SearchOperator.Contains, searchPhrase));
                    filterGroups.Add(clone);
                    _.Add(new Filter("message", Filter.SearchOperator.Contains, searchPhrase));
                }
            }

            return filterGroups;
        }
    }
}
