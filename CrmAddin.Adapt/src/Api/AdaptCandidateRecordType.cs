/*
 * Describes the candidate record to the add-in. Two maps tie property names to address-book field
 * descriptors, and each descriptor's third argument is the JSON path read from a candidate. The
 * constructor attaches four related-record types. SearchAsync folds the search parameters into one
 * query and sends it through the REST client's candidate listing. It then turns each JSON result
 * into an address-book record and keeps those whose phone numbers match the search.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Adapt.Api
{
    internal class AdaptCandidateRecordType : CrmRecordType
    {
        internal static string SingularName => "Candidate";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Both names given to the base are the singular form. The related-record types are passed
        /// in this order: assignments, references, education, employment.
        /// </summary>
        internal AdaptCandidateRecordType(AdaptAddin addin)
            : base(addin, SingularName, SingularName, relatedDataRecordTypes: new RelatedDataRecordType[]
            {
                new AdaptCandidateRelatedAssignmentRecordType(addin),
                new AdaptCandidateRelatedReferenceRecordType(addin),
                new AdaptCandidateRelatedEducationRecordType(addin),
                new AdaptCandidateRelatedEmploymentRecordType(addin),
            })
        {
        }

        /// <summary>
        /// Creating a phone activity, with or without showing it, is reported as unsupported for
        /// candidates.
        /// </summary>
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Keys are matched ignoring case. Paths under PERSON_GEN, ADDRESS, EMAIL and TELEPHONE
        /// name sub-records that ListCandidatesAsync asks for in its INCLUDE list. Telephone1 reads
        /// the top-level TEL_NUMBER_FULL, while Telephone2 and Telephone3 index into the TELEPHONE
        /// array.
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
                ["ADDRESS.POSTCODE"] = new AddressBookFieldDescriptor(CrmFieldWellKnownName.PostalCode, "Postcode", "ADDRESS.POSTCODE")
            };

        /// <summary>
        /// This is the reverse lookup. Keys are built from the well-known name alone, and each
        /// value is a key of the map above, so a descriptor can be turned back into its property
        /// name.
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
                [new AddressBookFieldDescriptor(CrmFieldWellKnownName.PostalCode)] = "ADDRESS.POSTCODE"
            };

        /// <summary>
        /// No dynamic descriptors are defined for candidates.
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
            // All name parts are joined into one full-name search, and all place parts into one
            // postcode search.
            var names = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            // For example, names "Ann" and "Lee" give "Ann Lee", which is sent as Fullname. The
            // joined places are sent as the postcode parameter Pcode.
            var place = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            // Refuses to search when no criterion is given, because the API won't list all
            // candidates.
            if (string.IsNullOrEmpty(names) && string.IsNullOrEmpty(searchParameters.Id) && string.IsNullOrEmpty(place) && string.IsNullOrEmpty(searchParameters.EmailAddress) && (searchParameters.TelephoneNumber == null))
            {
                // Adapt doesn't list all candidates if no search parameter is given.
                Logger.Error("Candidates can only be searched by name, id, postcode, email address, and telephone number.");
                // An empty sequence, not null, is returned, and no request is made.
                return Enumerable.Empty<AddressBookRecord>();
            }

            // Adapt does all sorts of interesting things depending on what exactly you're searching for.
            var adapt = (AdaptAddin)Addin;
            // Puts a wildcard between every digit and at both ends, so numbers stored with spaces
            // or punctuation still match. For example, digits 123 become "%1%2%3%".
            var searchTel = string.Join("%", searchParameters.TelephoneNumber?.SearchDigits?.Select(ch => ch) ?? Enumerable.Empty<char>());
            // When the number has no search digits the string stays empty, so ListCandidatesAsync
            // sends no Tel parameter.
            if (searchTel.Length > 0)
                searchTel = "%" + searchTel + "%";
            // ListCandidatesAsync leaves null and empty values out of the query. A 401 there leads
            // to one fresh logon and one retry.
            var jsons = await adapt.Client.ListCandidatesAsync(names, searchParameters.Id, place, searchParameters.EmailAddress, searchTel).ConfigureAwait(false);

            // The wildcard search can return too many matches, so results are filtered against the
            // real phone number and cut to Offset+Count. The query runs lazily when the result is
            // enumerated.
            var abrs = jsons.Select(GetAddressBookRecordFromJson)
                .Where(abr => abr.PhoneNumbersMatchSearchParameters(searchParameters))
                .Take(searchParameters.Offset + searchParameters.Count);
            // No records are skipped for the offset here. With Offset 20 and Count 10, up to the
            // first 30 matching records are returned.
            return abrs;
        }
    }
}
