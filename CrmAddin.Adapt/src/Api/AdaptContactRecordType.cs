/*
 * Describes the contact record and runs contact searches through the Adapt REST client.
 * SearchAsync needs at least one criterion and splits the names into first names and a last name.
 * It calls ListContactsAsync once per distinct form of the telephone number, merging results by id
 * until Offset+Count records are held. Only after all searches does it replace the company ids
 * held in the company-name field. It starts one lookup per distinct id and awaits them record by
 * record.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Adapt.Api
{
    /// <summary>
    /// Contact search splits the name into first and last name, tries several phone formats, and
    /// replaces company ids with company names.
    /// </summary>
    internal class AdaptContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Kept typed as AdaptAddin so SearchAsync and the company lookup reach its Client
        /// directly.
        /// </summary>
        private readonly AdaptAddin _adapt;

        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Contacts have one related-record type, for jobs.
        /// </summary>
        internal AdaptContactRecordType(AdaptAddin addin)
            : base(addin, SingularName, SingularName, relatedDataRecordTypes: new RelatedDataRecordType[] { new AdaptContactRelatedJobRecordType(addin) })
        {
            _adapt = addin;
        }

        /// <summary>
        /// Creating a phone activity, with or without showing it, is reported as unsupported for
        /// contacts.
        /// </summary>
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Keys are matched ignoring case. SearchAsync treats the COMPANY.NAME value read into
        /// CompanyName as a company id and replaces it with that company's name.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>(StringComparer.OrdinalIgnoreCase)
            {
                [WellKnownFields.Id] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.Id, "Id", "id"),
                [WellKnownFields.Timestamp] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.Timestamp, "Timestamp", "GEN_STATUS.DATE_MODIFIED"),
                [WellKnownFields.FullName] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.FullName, "Full name", "PERSON_GEN.NAME"),
                [WellKnownFields.EmailAddress] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.EmailAddress, "Email address", "EMAIL"),
                [WellKnownFields.Telephone1] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.Telephone1, "Telephone 1", "TEL_NUMBER_FULL"),
                [WellKnownFields.Telephone2] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.Telephone2, "Telephone 2", "TELEPHONE[2].TEL_NUMBER"),
                [WellKnownFields.Telephone3] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.Telephone3, "Telephone 3", "TELEPHONE[3].TEL_NUMBER"),
                ["PERSON_GEN.FIRST_NAMES"] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.GivenName, "First name", "PERSON_GEN.FIRST_NAMES"),
                ["COMPANY.NAME"] = new AddressBookFieldDescriptor( CrmFieldWellKnownName.CompanyName, "Company", "COMPANY.NAME"),
                ["ADDRESS.POSTCODE"] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.PostalCode, "Postcode", "ADDRESS.POSTCODE")
            };

        /// <summary>
        /// This is the reverse of the map above, with keys built from the well-known name alone.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.Id)] = WellKnownFields.Id,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.Timestamp)] = WellKnownFields.Timestamp,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.FullName)] = WellKnownFields.FullName,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.EmailAddress)] = WellKnownFields.EmailAddress,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.Telephone1)] = WellKnownFields.Telephone1,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.Telephone2)] = WellKnownFields.Telephone2,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.Telephone3)] = WellKnownFields.Telephone3,
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.GivenName)] = "PERSON_GEN.FIRST_NAMES",
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.CompanyName)] = "COMPANY.NAME",
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.PostalCode)] = "ADDRESS.POSTCODE"
            };

        /// <summary>
        /// No dynamic descriptors are defined for contacts.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// Id is the only descriptor marked as required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[]
            {
                new AddressBookFieldDescriptor(CrmFieldWellKnownName.Id)
            };

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var names = searchParameters.Names.SelectNonEmptyAndTrim().ToArray();
            // Places are not sent for contacts, so a place on its own does not count as a
            // criterion.
            if (names.Length == 0 && string.IsNullOrEmpty(searchParameters.Id) && string.IsNullOrEmpty(searchParameters.EmailAddress) && (searchParameters.TelephoneNumber == null))
            {
                // Adapt doesn't list all contacts if no search parameter is given.
                Logger.Error("Contacts can only be searched by name, id, email address, and telephone number.");
                // An empty sequence is returned without any request.
                return Enumerable.Empty<AddressBookRecord>();
            }

            // The API is both fussy and flaky regarding telephone numbers, so try every form available.
            var searchTels = searchParameters.TelephoneNumber == null
                ? (IEnumerable<string>)new string[] { null }
                : new[] { searchParameters.TelephoneNumber.E164, searchParameters.TelephoneNumber.DisplayTel, searchParameters.TelephoneNumber.DialString, (searchParameters.TelephoneNumber.FormattingArea.Country.StdAccess + searchParameters.TelephoneNumber.Area.Code + " " + searchParameters.TelephoneNumber.Remainder).Trim() }
                    .Where(t => !string.IsNullOrEmpty(t)).Distinct();

            // Adapt does all sorts of interesting things depending on what exactly you're searching for.
            var firstNames = names.Length > 1 ? (string)string.Join(" ", names.Take(names.Length - 1)) : null;
            // For example, names "Mary", "Ann", "Smith" give first names "Mary Ann" and last name
            // "Smith". A single name gives null first names and that name as the last name. With
            // no names both are null, and ListContactsAsync then sends neither.
            var lastName = names.LastOrDefault();
            // Each batch is checked against the records gathered before it. Duplicates inside a
            // single batch are therefore not removed.
            var records = new List<AddressBookRecord>();
            // With no telephone number the sequence holds a single null, so the loop still runs
            // once and sends no telephone parameter. Otherwise empty forms are dropped and equal
            // forms are tried only once.
            foreach (var searchTel in searchTels)
            {
                // Each form's request is awaited before the next one starts, and each batch is
                // capped at Offset+Count results.
                var jsons = await _adapt.Client.ListContactsAsync(firstNames, lastName, searchParameters.Id, searchParameters.EmailAddress, searchTel).ConfigureAwait(false);
                // A contact that another form of the number found already is not added again.
                records.AddRange(jsons.Take(searchParameters.Offset + searchParameters.Count).Select(json => GetAddressBookRecordFromJson(json)).Where(abr => records.All(r => r.Id != abr.Id)).ToArray());
                // Stops as soon as Offset+Count records are collected, which saves further
                // requests.
                if (records.Count >= (searchParameters.Offset + searchParameters.Count))
                    break;
            }

            // Since we're looking up company names by id need to do so after scraping all names relevant to this call to conserve roundtrips.
            var companyNames = new ConcurrentDictionary<string, Task<string>>();
            // Every lookup is started before any is awaited, so they run concurrently. Three
            // records with company ids A, A and B make two requests.
            foreach (var companyId in records.Select(abr => abr.CompanyName).Distinct().Where(id => !string.IsNullOrEmpty(id)).ToArray())
                companyNames[companyId] = GetCompanyNameByIdAsync(companyId);
            // The lookups are awaited in record order. A failed lookup throws here, and the whole
            // search fails with it.
            foreach (var abr in records.Where(abr => !string.IsNullOrEmpty(abr.CompanyName)))
            {
                // An id missing from the map clears the name instead of leaving the raw id
                // showing.
                if (companyNames.TryGetValue(abr.CompanyName, out var companyName))
                    abr.CompanyName = await companyName.ConfigureAwait(false);
                else
                    abr.CompanyName = null;
            }

            // The list can exceed Offset+Count because a whole batch is added before the check.
            // With Offset 0 and Count 10, six records from one form and ten new ones from the next
            // give sixteen.
            return records;
        }

        /// <summary>
        /// Returns null when the company JSON has no CLIENT_GEN.NAME, which leaves that record with
        /// no company name.
        /// </summary>
        private async Task<string> GetCompanyNameByIdAsync(string companyId)
        {
            var json = await _adapt.Client.GetCompanyAsync(companyId).ConfigureAwait(false);
            return (string)json.SelectToken("CLIENT_GEN.NAME");
        }
    }
}
