/*
 * Maps patient JSON to address book records and answers searches against the remote patient
 * resource. SearchAsync either fetches one record by a Patient/<id> identifier or runs searches by
 * phone, email, postcode and names through ModMedApiClient. Each search is handed to GetResults,
 * which converts entries with GetAddressBookRecordFromJson, filters them against the search
 * parameters and collects them without duplicate ids. Conversion starts from the base mapping of
 * names and the dynamic phone, email and address definitions, then appends a contact name built
 * from every name part.
 */
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;
using Newtonsoft.Json.Linq;
using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;
using System;
using IXRIRIX.Common;

namespace CrmAddin.ModMed.Api
{
    internal class PatientRecordType : CrmRecordType
    {
        internal static string SingularName => "Patient";
        /// <summary>
        /// Appends s, giving Patients.
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Record ids take the form Patient/&lt;remote id&gt;, which is the shape SearchAsync
        /// checks and splits when an id is given.
        /// </summary>
        protected override string IdFormat => Id + "/{0}";
        protected override string IdProperty => "id";

        /// <summary>
        /// The dummy key only gives ContactName a mapping; its value is supplied by
        /// GetAddressBookRecordFromJson from the full name.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            ["name[0].family"] = LastName,
            ["name[0].given[0]"] = FirstName,
            ["dummy"] = ContactName,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
        };

        /// <summary>
        /// Each telecom entry whose system is phone or email, and each address entry, yields its
        /// own field built on the given base descriptor.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
        {
            new DynamicDescriptorDefinition() { AbfdIdExpression = "Phone_@(path:{use})", AbfValueExpression = "@(path:{value})", Selector = "$.telecom[?(@.['system'] == 'phone')]", BaseDescriptor = Phone},
            new DynamicDescriptorDefinition() { AbfdIdExpression = "Email", AbfValueExpression = "@(path:{value})", Selector = "$.telecom[?(@.['system'] == 'email')]", BaseDescriptor = Email},
            new DynamicDescriptorDefinition() { AbfdIdExpression = "Address@(path:{use})Street", AbfValueExpression = "@(path:{line[0]})", Selector = "$.address[*]", BaseDescriptor = Street},
            new DynamicDescriptorDefinition() { AbfdIdExpression = "Address@(path:{use})City", AbfValueExpression = "@(path:{city})", Selector ="$.address[*]", BaseDescriptor = City},
            new DynamicDescriptorDefinition() { AbfdIdExpression = "Address@(path:{use})State", AbfValueExpression = "@(path:{state})", Selector = "$.address[*]", BaseDescriptor = State},
            new DynamicDescriptorDefinition() { AbfdIdExpression = "Address@(path:{use})PostalCode", AbfValueExpression = "@(path:{postalCode})", Selector = "$.address[*]", BaseDescriptor = PostalCode},
        };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { CompanyName };

        public PatientRecordType(ModMedAddin addin) : base(
            addin,
            "Patient",
            "Patient",
            false,
            false,
            new RelatedDataRecordType[]
            { new ModMedRelatedActivityRecordType(addin) },
            false)
        {
        }


        public override AddressBookRecord GetAddressBookRecordFromJson(JObject json)
        {
            var abr = base.GetAddressBookRecordFromJson(json);

            var nameLines = new List<string>();
            // All given names come first, then the family name, and null or empty parts are
            // dropped. For example, given Mary and Ann with family Smith give Mary Ann Smith, and
            // no name parts give an empty string.
            nameLines.AddRange(json.SelectTokens("name[0].given[*]").Values<string>());
            nameLines.Add((string)json.SelectToken("name[0].family"));
            var contactName = string.Join(" ", nameLines.Where(x => !string.IsNullOrEmpty(x)));

            // Use full name of record as contact name in recipient (adding recipient screen)
            var originalFields = new List<AddressBookField>();
            originalFields.AddRange(abr.Fields);
            originalFields.Add(GetAddressBookField(ContactName, contactName));

            return new AddressBookRecord(this, abr.Id, originalFields.ToArray());
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = Addin as ModMedAddin;

            // An id takes precedence, so when one is present no other criteria are searched.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // If ID is included, must match record type Id
                if (!searchParameters.Id.StartsWith(Id + "/", System.StringComparison.Ordinal))
                    return Enumerable.Empty<AddressBookRecord>();

                // Only the segment after the first slash is sent, so Patient/42 requests
                // Patient/42 from the API.
                var json = await addin.Client.GetAsync(Id, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
                return new[] { GetAddressBookRecordFromJson(json) };
            }

            // The collection only gathers results from awaited, sequential searches, and ToArray
            // copies them before the using block disposes it.
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                // Try phone

                if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
                {
                    // Each search is awaited before the next starts, and a failed request throws
                    // out of SearchAsync, discarding results already gathered.
                    await GetResults(addin.Client.SearchAsync(Id, phone: searchParameters.TelephoneNumber?.SearchDigits), searchParameters, results).ConfigureAwait(false);
                }

                // Try email
                if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
                {
                    await GetResults(addin.Client.SearchAsync(Id, email: searchParameters.EmailAddress), searchParameters, results).ConfigureAwait(false);
                }

                // Try Postcode/Places
                foreach (var postcode in searchParameters.Places.SelectNonEmptyAndTrim())
                {
                    await GetResults(addin.Client.SearchAsync(Id, postcode: postcode), searchParameters, results).ConfigureAwait(false);
                }

                // Try Name
                var names = searchParameters.Names.SelectNonEmptyAndTrim();
                if (names.Any())
                {
                    // Exactly two names are taken as given then family, so Mary Smith searches
                    // given Mary with family Smith. Any other count searches each name once as
                    // family and once as given, which is two requests per name.
                    if(names.Count() == 2)
                    {
                        await GetResults(addin.Client.SearchAsync(Id, givenName: names.First(), familyName: names.Last()), searchParameters, results).ConfigureAwait(false);
                    }
                    else
                    {
                        foreach (var name in names) {
                            await GetResults(addin.Client.SearchAsync(Id, familyName: name), searchParameters, results).ConfigureAwait(false);
                            await GetResults(addin.Client.SearchAsync(Id, givenName: name), searchParameters, results).ConfigureAwait(false);
                        }
                    }
                }

                return results.ToArray();
            }
        }

        /// <summary>
        /// The request is already started by the caller's argument expression; this method only
        /// awaits it and processes the returned bundle.
        /// </summary>
        internal async Task GetResults(Task<Newtonsoft.Json.Linq.JObject> searchReq, SearchParameters searchParameters,
            BlockingCollection<AddressBookRecord> results)
        {
            var json = await searchReq.ConfigureAwait(false);
            // A response without entry adds nothing.
            var entries = json["entry"] ?? new JArray();
            foreach (var record in entries.Cast<JObject>())
            {
                // Each entry's resource object is converted, then added only if it passes
                // MatchesSearchParameters with no name match flags and no collected record has the
                // same Id, so overlapping searches return each patient once.
                var abr = GetAddressBookRecordFromJson(record["resource"] as JObject);
                // Only add if it matches basic criteria
                if (abr.MatchesSearchParameters(searchParameters, NameMatchFlags.None) &&
                    results.FirstOrDefault(x => x.Id == abr.Id) == null)
                    results.Add(abr);
            }
        }
    }
}
