/*
 * Finds dental patients for the CRM address book and converts them into address book records. A
 * search by id fetches a single patient directly. Any other search first checks the phone, email,
 * name and place criteria, then runs a wildcard patient search through the shared API client. It
 * then fetches each hit's full details in small concurrent batches, keeps those that match the
 * original criteria, and returns one page ordered by id.
 */
namespace CrmAddin.AeronaDental.Api
{
    using CrmAddin.Common;
    using IXRIRIX.Common.Core;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Exceptions;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Localization;
    using IXRIRIX.Common.Logging;

    internal class AeronaDentalPatientRecordType : CrmRecordType
    {
        /// <summary>
        /// Taken from the add-in at construction, so every search uses the add-in's client.
        /// </summary>
        private readonly AeronaDentalApiClient _client;

        internal static string SingularName => "Patient";
        internal static string PluralName => SingularName + "s";

        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Empty, so no field is required and no property-to-descriptor mapping is defined for this
        /// type.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[] { };
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

        public AeronaDentalPatientRecordType(AeronaDentalAddin addin)
            : base(addin, SingularName, SingularName, false, false)
        {
            _client = addin.Client;
        }

        /// <summary>
        /// An id takes priority over every other criterion. Without one, the method validates the
        /// criteria, searches, fetches each hit in detail, filters the hits and pages the results
        /// using Offset and Count.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                try
                {
                    var c = await _client.GetPatientByIdAsync(searchParameters.Id).ConfigureAwait(false);
                    return new AddressBookRecord[] { c.ToAddressBookRecord(this, searchParameters.Id) };
                }
                catch (AeronaDentalException ex) when (ex.InnerException is HttpResponseException http && http.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }
            }
            var places = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            var names = searchParameters.Names.SelectNonEmptyAndTrim().ToArray();

            // Each digit is separated by a wildcard and the whole string is then wrapped in
            // wildcards. For example, 0123 becomes "%0%1%2%3%", so stored numbers with spaces or
            // punctuation between the digits still match.
            var phone = string.Join("%", searchParameters.TelephoneNumber?.SearchDigits?.UnformatTel()?.Select(c => c) ?? Enumerable.Empty<char>());
            if (!string.IsNullOrEmpty(phone))
            {
                phone = $"%{phone}%";
            }

            if (string.IsNullOrEmpty(phone) && string.IsNullOrEmpty(searchParameters.EmailAddress) && string.IsNullOrEmpty(places) && (names == null || names.Length == 0))
                throw new UserFriendlyException("You must specify a telephone number, email address, name, or place.");

            var surname = names.LastOrDefault();
            // The last name is the surname and everything before it is the forename. For example,
            // "Mary Ann Smith" gives forename "Mary Ann" and surname "Smith", and a single name
            // gives a null forename.
            string forename = (names.Length > 2 ? string.Join(" ", names.Take(names.Length - 1)) : (names.Length == 2 ? names.First() : null));

            // The minimum-length rules apply only when names are the sole criterion; any other
            // criterion lifts them.
            if (string.IsNullOrEmpty(phone) && string.IsNullOrEmpty(places) && string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                if (surname != null && surname.Length > 0 && surname.Length < 3) throw new UserFriendlyException("You must specify at least three characters to search by surname.");
                if (forename != null && forename.Length > 0 && forename.Length < 3) throw new UserFriendlyException("You must specify at least three characters to search by forename.");
            }
            // The length includes the wildcards, so three digits ("%1%2%3%", 7 characters) is the
            // shortest number accepted on its own. Two digits ("%1%2%", 5 characters) is rejected.
            if (!string.IsNullOrEmpty(phone) && phone.Length < 7 && (names == null || names.Length == 0) && string.IsNullOrEmpty(places) && string.IsNullOrEmpty(searchParameters.EmailAddress)) throw new UserFriendlyException("Cannot search by that telephone number, it is not long enough.");
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress) && searchParameters.EmailAddress.Length < 3 && (names == null || names.Length == 0) && string.IsNullOrEmpty(places) && string.IsNullOrEmpty(phone)) throw new UserFriendlyException("You must specify at least three characters to search by email address.");
            // The joined places are sent as the first address line, and the remaining address
            // fields and postcode are left empty.
            var places1 = new AeronaDentalSearchParams(phone, searchParameters.EmailAddress, forename, surname, places, null, null, null, null);
            var results0 = await _client.PatientSearchAsync(places1).ConfigureAwait(false);
            // Sorts by numeric patientId so that batches are fetched in a stable order.
            var results = results0.OrderBy(json => (long)json["patientId"]).ToArray();
            int batchSize = 5;

            // A concurrent bag is needed because the lambdas in a batch add to it in parallel.
            var abRecords = new ConcurrentBag<AddressBookRecord>();
            foreach (var batch in results.Pages(batchSize)) //if we do them all at once might crash, so do them in pages of 5
            {
                await Task.WhenAll(
                    batch.Select(
                        async json =>
                        {
                            // Skips further detail fetches once enough records exist to fill the
                            // requested page. Lambdas already running in the batch may still add
                            // records, and the final Skip/Take trims any extra.
                            if (abRecords.Count >= searchParameters.Count + searchParameters.Offset)
                                return;

                            try
                            {
                                string id = (string)json["patientId"];
                                var abr = (await _client.GetPatientByIdAsync(id).ConfigureAwait(false))
                                    .ToAddressBookRecord(this, id);

                                // The search endpoint's hits are rechecked against the full
                                // parameters, and non-matching records are dropped.
                                if (abr.MatchesSearchParameters(searchParameters)) abRecords.Add(abr);
                            }
                            catch (Exception ex) when (!(ex is UserFriendlyException))
                            {
                                Logger.Error($"Failed to get details of patient {json["patientId"]}: {ex}");
                            }
                        }
                    )
                ).ConfigureAwait(false);
                // Stops starting new batches once Offset plus Count records have been collected.
                if (abRecords.Count >= searchParameters.Count + searchParameters.Offset) break;
            }

            return
                abRecords
                .OrderBy(abr => abr.Id.Length).ThenBy(abr => abr.Id, StringComparer.Ordinal)
                .Skip(searchParameters.Offset).Take(searchParameters.Count)
                .ToArray();
        }

        /// <summary>
        /// Street and phone descriptors reused under display names for the separate address lines
        /// and phone kinds.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Address1 = AddressBookFieldDescriptor.Street.ButWithName("Address 1");
        internal static readonly AddressBookFieldDescriptor Address2 = AddressBookFieldDescriptor.Street.ButWithName("Address 2");
        internal static readonly AddressBookFieldDescriptor Address3 = AddressBookFieldDescriptor.Street.ButWithName("Address 3");
        internal static readonly AddressBookFieldDescriptor Address4 = AddressBookFieldDescriptor.Street.ButWithName("Address 4");
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.ButWithName("Mobile");
        internal static readonly AddressBookFieldDescriptor Work = AddressBookFieldDescriptor.Phone.ButWithName("Work");
    }
}
