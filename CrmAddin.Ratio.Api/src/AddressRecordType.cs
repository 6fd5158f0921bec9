/*
 * Searches address rows of a remote table through RatioClient and turns them into address book
 * records. API column names are mapped to address book descriptors, and the text and phone subset
 * of that map decides which columns are requested. A search by id fetches one row by its key. Any
 * other search turns the name, place, email and phone criteria into a SQL-like filter string and
 * runs it as a list query. Phone hits are then rechecked locally against parsed numbers, because
 * the server-side match is loose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Ratio.Api
{
    internal class AddressRecordType : CrmRecordType
    {
        #region Fields

        /// <summary>
        /// Columns tested for each name term; an empty array leaves name terms out of the filter
        /// entirely.
        /// </summary>
        private readonly string[] _nameFields;
        /// <summary>
        /// Columns tested for each place term; an empty array leaves place terms out of the filter.
        /// </summary>
        private readonly string[] _placeFields;
        /// <summary>
        /// Columns tested against the phone digit pattern; an empty array leaves the phone out of
        /// the filter.
        /// </summary>
        private readonly string[] _phoneFields;
        /// <summary>
        /// Columns tested against the email address; an empty array leaves the email out of the
        /// filter.
        /// </summary>
        private readonly string[] _emailFields;
        /// <summary>
        /// Client that runs both the single-row query and the list query in SearchAsync.
        /// </summary>
        private readonly RatioClient _client;
        #endregion

        #region Names

        internal static string SingularName => "Address";

        internal static string PluralName => "Addresses";

        /// <summary>
        /// Variable name of the ID (key) property.
        /// </summary>
        protected override string IdProperty => "kennziffer";

        /// <summary>
        /// Format string for the ID (key) property. Should use {0}
        /// as the placeholder value for the ID property, i.e. acct_id ={0}.
        /// </summary>
        protected override string IdFormat => Id + "/{0}";

        #endregion

        #region Properties

        /// <summary>
        /// Keys are API column names. The property builds a new dictionary on every access, so
        /// DescriptorToPropertyMap and FieldList rebuild it each time they are read. Several
        /// columns use descriptors cloned at the end of the class (Phone2, Phone3, Location,
        /// Location2, Plz, Region) rather than stock ones.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap => new Dictionary<string, AddressBookFieldDescriptor>
        {
            {"name", AddressBookFieldDescriptor.Name_1},
            {"name2", AddressBookFieldDescriptor.Name_2},
            {"name3", AddressBookFieldDescriptor.Name_3},
            {"anrede", AddressBookFieldDescriptor.Title},
            {"adrkopfid", AddressBookFieldDescriptor.Salutation},
            {"bankname", AddressBookFieldDescriptor.BankName},
            {"bankbez", AddressBookFieldDescriptor.BankAccount},
            {"bankleit", AddressBookFieldDescriptor.BankNumber},
            {"bankkonto", AddressBookFieldDescriptor.BankCode},
            {"str", AddressBookFieldDescriptor.Street},
            {"strd2", AddressBookFieldDescriptor.Street2},
            {"land", AddressBookFieldDescriptor.Country},
            {"plz", Plz },
            {"ort", AddressBookFieldDescriptor.City},
            {"bundesland", Region },

            {"ortsteil", AddressBookFieldDescriptor.Zip},
            {"postbezirk", Location},
            {"postbezirkzust", Location2},

            {"telefon", AddressBookFieldDescriptor.Phone},
            {"dtelefon", Phone2},
            {"mtel", Phone3},
            {"telefax", AddressBookFieldDescriptor.Fax},
            {"emailprivat", AddressBookFieldDescriptor.Email},
            {"email", AddressBookFieldDescriptor.Email2},
            {"emailbuero", AddressBookFieldDescriptor.Email3},
            {"homepage", AddressBookFieldDescriptor.Website},
            {"gewerbenr", AddressBookFieldDescriptor.UstichNumber},
            {"steuernummer", AddressBookFieldDescriptor.TaxNumber},

            {"gebdat", AddressBookFieldDescriptor.DateOfBirth},
            {"nachname", AddressBookFieldDescriptor.DisplayName},
            {"vorname", AddressBookFieldDescriptor.FirstName},
            {"namezusatz", AddressBookFieldDescriptor.LastName},

            {"personalabt", AddressBookFieldDescriptor.Personal},
            {"kundenkonto", AddressBookFieldDescriptor.Debtor},
            {"fahrerlizens", AddressBookFieldDescriptor.DriverLicence},
            {"fs_laufzeit", AddressBookFieldDescriptor.DriverLicenceUntil},
            {"fs_kl", AddressBookFieldDescriptor.DriverLicenceClass},
            {"gruppeid", AddressBookFieldDescriptor.Position},
            {"verwendung", AddressBookFieldDescriptor.Usage},
            {"gesperrt", AddressBookFieldDescriptor.Locked},
        };

        /// <summary>
        /// Only Text-typed and telephone-typed descriptors are inverted. Two properties mapping to the same descriptor
        /// would throw on ToDictionary.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
            PropertyToDescriptorMap.Where(p => p.Value.FieldType == FieldType.Text || p.Value.FieldType == FieldType.TelephoneNumber).ToDictionary(p => p.Value, p => p.Key);

        /// <summary>
        /// Columns requested from the API: every mapped text and phone property plus the key column, which is
        /// always appended because it is not in the map.
        /// </summary>
        public string[] FieldList
        {
            get
            {
                var fields = DescriptorToPropertyMap.Select(desc => desc.Value).ToList();
                // The key column kennziffer is the same one GetAsync filters on as KENNZIFFER, so
                // records read back here carry the key needed for a later id lookup.
                fields.Add(IdProperty);
                return fields.ToArray();
            }
        }

        /// <summary>
        /// No dynamic descriptors: records are filled only from the fixed map above.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions => new List<DynamicDescriptorDefinition>();

        /// <inheritdoc />
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.Name_1, AddressBookFieldDescriptor.Email, AddressBookFieldDescriptor.Phone };

        #endregion

        #region Search Methods

        /// <summary>
        /// Doubles single quotes so that a term such as O'Brien becomes O''BRIEN inside the quoted
        /// LIKE literal rather than ending it.
        /// </summary>
        private static string EscapeLiteral(string value) => value.Replace("'", "''");

        /// <summary>
        /// Builds an AND of OR-groups. Each name term and each place term gets its own
        /// parenthesised group testing every configured column, followed by one group for the email
        /// and one for the phone digits. For names [smith] and name fields [name, name2], the
        /// result is (UPPER(name) LIKE '%SMITH%' OR UPPER(name2) LIKE '%SMITH%'). It returns an
        /// empty string when no group applies.
        /// </summary>
        private string BuildFilterExpression(SearchParameters searchParameters)
        {
            var exp = new StringBuilder();
            if (_nameFields.Any())
            {
                foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                {
                    exp.Append('(');
                    foreach (var nameField in _nameFields)
                    {
                        // Both the column and the term are upper-cased, so the match ignores case.
                        exp.AppendFormat("UPPER({0}) LIKE '%{1}%' OR ", nameField, EscapeLiteral(name.ToUpper()));
                    }

                    // Drops the trailing " OR " (4 characters) left by the last column. That text
                    // exists because the Any check above ensures the loop wrote at least one
                    // column.
                    exp.Remove(exp.Length - 4, 4).Append(") AND ");
                }
            }

            if (_placeFields.Any())
            {
                foreach (var place in searchParameters.Places.SelectNonEmptyAndTrim())
                {
                    exp.Append('(');
                    foreach (var placeField in _placeFields)
                    {
                        exp.AppendFormat("UPPER({0}) LIKE '%{1}%' OR ", placeField, EscapeLiteral(place.ToUpper()));
                    }

                    exp.Remove(exp.Length - 4, 4).Append(") AND ");
                }
            }

            // Only a non-empty email address adds a group, and the whole address is matched as a
            // substring.
            if (_emailFields.Any() && !string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                exp.Append('(');
                foreach (var emailField in _emailFields)
                {
                    exp.AppendFormat("UPPER({0}) LIKE '%{1}%' OR ", emailField, EscapeLiteral(searchParameters.EmailAddress.ToUpper()));
                }

                exp.Remove(exp.Length - 4, 4).Append(") AND ");
            }

            if (_phoneFields.Any() && !string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // Puts % between the digits so that separators stored in the column do not block a
                // match: 0301234 becomes 0%3%0%1%2%3%4. Unlike the other groups, this one is not
                // upper-cased.
                var digits = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.Select(c => c));
                exp.Append('(');
                foreach (var phoneField in _phoneFields)
                {
                    exp.AppendFormat("{0} LIKE '%{1}%' OR ", phoneField, EscapeLiteral(digits));
                }

                exp.Remove(exp.Length - 4, 4).Append(") AND ");
            }

            if (exp.Length > 0)
            {
                // Cuts the trailing " AND " (5 characters) left after the last group.
                return exp.ToString(0, exp.Length - 5);
            }

            return string.Empty;
        }

        /// <summary>
        /// An id search takes precedence over all other criteria, and free-text "other" terms end
        /// the search with no results. Otherwise, the filter runs as a list query and each returned
        /// row becomes a record.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Ids have the form "<type>/<key>" (see IdFormat). An id without '/' throws
                // IndexOutOfRange, and an empty data array gives no results.
                var dataJson = await _client.GetAsync(Id, FieldList, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
                var data = dataJson["data"];
                if (data == null || !data.HasValues) return Enumerable.Empty<AddressBookRecord>();
                return new[] { GetAddressBookRecordFromJson((JObject)data[0]) };
            }

            if (searchParameters.Others.SelectNonEmptyAndTrim().Any())
            {
                Logger.Warning("API does not support other/what search. Returning no results.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            var filter = BuildFilterExpression(searchParameters);
            JObject resultJson = await _client.ListAsync(Id, FieldList, filter).ConfigureAwait(false);
            var records = new List<AddressBookRecord>();
            // Digits of the area code plus the remainder, used to recheck each row's phone fields.
            // The % pattern sent to the server also matches digits scattered through a longer
            // number.
            var tel = Helpers.UnformatTel(searchParameters.TelephoneNumber?.Area?.Code + searchParameters.TelephoneNumber?.Remainder, false);
            foreach (var item in ((JArray)resultJson["data"]).Cast<JObject>())
            {
                var addressBookRecord = GetAddressBookRecordFromJson(item);
                // Rows pass without a phone check when no phone number was searched.
                if (searchParameters.TelephoneNumber == null || AnyPhoneNumbersMatch(addressBookRecord, tel, searchParameters.TelephoneNumber))
                {
                    records.Add(addressBookRecord);
                }

            }

            return records;
        }

        /// <summary>
        /// Returns true when the search digits are empty. Otherwise, a match needs a non-empty
        /// telephone field that, once unformatted and parsed in the search number's formatting
        /// area, contains the digits and has the same country phone code as the search number. A
        /// null record never matches.
        /// </summary>
        private static bool AnyPhoneNumbersMatch(AddressBookRecord record, string searchDigits, PhoneNumber searchNumber)
        {
            if (record == null) return false;
            if (string.IsNullOrEmpty(searchDigits)) { return true; }

            foreach (var field in record.Fields.Where(f => f.Descriptor.FieldType == FieldType.TelephoneNumber && f.Value is string v && !string.IsNullOrEmpty(v)))
            {
                var fieldTel = Helpers.UnformatTel((string)field.Value, false);
                var number = AreaProvider.Default.CreateNumber(fieldTel, searchNumber.FormattingArea);
                if (number.Tel.Contains(searchDigits))
                {
                    // The country check stops a digit run found in a number from another country
                    // from counting as a hit.
                    if (searchNumber.Area.Country.PhoneCode == number.Area?.Country?.PhoneCode)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Extra descriptors cloned from stock ones under new display names, so that columns such
        /// as dtelefon, mtel, postbezirk, postbezirkzust, plz and bundesland each get a descriptor
        /// of their own kind.
        /// </summary>
        internal static AddressBookFieldDescriptor Phone2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 2");
        internal static AddressBookFieldDescriptor Phone3 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 3");
        internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static AddressBookFieldDescriptor Location = AddressBookFieldDescriptor.Street.CloneWithNewName("Location");
        internal static AddressBookFieldDescriptor Location2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Location 2");
        internal static AddressBookFieldDescriptor Region = AddressBookFieldDescriptor.State.CloneWithNewName("Region");
        internal static AddressBookFieldDescriptor Plz = AddressBookFieldDescriptor.Street.CloneWithNewName("Plz");

        #endregion
    }
}
