using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace IXRIRIX.Common.Extensions
{
    public static class AddressBookRecordExtensions
    {
        /// <summary>
        /// Which of a record's names the search names are compared with, and how.
        /// </summary>
        [Flags]
        public enum NameMatchFlags
        {
            None = 0,
            // Compare with the person's names only (contact, first and last name).
            PersonName = 1,
            // Compare with the company name only.
            CompanyName = 2,
            All = PersonName | CompanyName,
            // A search name may occur anywhere in a name instead of starting one of its words.
            Contains = 4,
            // Only id, telephone and email decide; names, places and other words are ignored.
            EmailOrPhoneOnly = 8,
        }

        public static readonly FieldWellKnownName[] NameFieldNames =
        {
            FieldWellKnownName.ContactName, FieldWellKnownName.FirstName, FieldWellKnownName.LastName, FieldWellKnownName.CompanyName
        };

        public static readonly FieldWellKnownName[] AddressFieldNames =
        {
            FieldWellKnownName.Building, FieldWellKnownName.Street, FieldWellKnownName.Address, FieldWellKnownName.City,
            FieldWellKnownName.County, FieldWellKnownName.State, FieldWellKnownName.PostalCode, FieldWellKnownName.Country
        };

        public static readonly FieldWellKnownName[] OtherFieldNames =
        {
            FieldWellKnownName.Title, FieldWellKnownName.Department, FieldWellKnownName.JobTitle, FieldWellKnownName.ContactType,
            FieldWellKnownName.Website, FieldWellKnownName.Notes, FieldWellKnownName.Custom
        };

        private static readonly AddressBookFieldDescriptor[] StandardDescriptors = typeof(AddressBookFieldDescriptor)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(AddressBookFieldDescriptor))
            .Select(f => (AddressBookFieldDescriptor)f.GetValue(null))
            .ToArray();

        private static T Convert<T>(object value)
        {
            if (value == null)
                return default;
            if (value is T t)
                return t;
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value of the field with the descriptor's id, or default when the record has none.
        /// </summary>
        public static T GetValue<T>(this AddressBookRecord record, AddressBookFieldDescriptor descriptor) =>
            Convert<T>(record.Fields.FirstOrDefault(f => f.Descriptor.Id == descriptor.Id)?.Value);

        /// <summary>
        /// The first non-null value among the fields with that well-known name.
        /// </summary>
        public static T GetValue<T>(this AddressBookRecord record, FieldWellKnownName wellKnownName) =>
            Convert<T>(record.GetFields(wellKnownName).FirstOrDefault(f => f.Value != null)?.Value);

        public static IEnumerable<T> GetValues<T>(this AddressBookRecord record, params FieldWellKnownName[] wellKnownNames) =>
            record.GetFields(wellKnownNames).Where(f => f.Value != null).Select(f => Convert<T>(f.Value));

        public static IEnumerable<AddressBookField> GetFields(this AddressBookRecord record, params FieldWellKnownName[] wellKnownNames) =>
            record.Fields.Where(f => wellKnownNames.Contains(f.Descriptor.WellKnownName));

        /// <summary>
        /// Sets the first field with that well-known name; a record without one gets the standard field.
        /// </summary>
        public static void SetValue(this AddressBookRecord record, FieldWellKnownName wellKnownName, object value)
        {
            var field = record.GetFields(wellKnownName).FirstOrDefault();
            if (field != null)
            {
                field.Value = value;
                return;
            }
            var descriptor = StandardDescriptors.FirstOrDefault(d => d.WellKnownName == wellKnownName)
                ?? new AddressBookFieldDescriptor(wellKnownName.ToString(), FieldType.Text, wellKnownName, wellKnownName.ToString());
            record.AddField(new AddressBookField(descriptor, value));
        }

        /// <summary>
        /// True when no number is searched, or when one of the record's numbers has the searched
        /// number's search digits (read in the searched number's formatting area).
        /// </summary>
        public static bool PhoneNumbersMatchSearchParameters(this AddressBookRecord record, SearchParameters searchParameters) =>
            searchParameters?.TelephoneNumber == null || searchParameters.TelephoneNumber.MatchesAny(record.TelephonesIndex);

        /// <summary>
        /// True when the record meets every criterion set: id, number, email, then each name,
        /// place, other word and query word must start a word of the record (or occur in it, with
        /// Contains).
        /// </summary>
        public static bool MatchesSearchParameters(this AddressBookRecord record, SearchParameters searchParameters, NameMatchFlags match = NameMatchFlags.None)
        {
            var p = searchParameters;
            if (p == null)
                return true;
            if (!string.IsNullOrEmpty(p.Id) && record.Id != p.Id)
                return false;
            if (!record.PhoneNumbersMatchSearchParameters(p))
                return false;
            if (!string.IsNullOrEmpty(p.EmailAddress) && !record.EmailsIndex.Any(e => e.Contains(p.EmailAddress, StringComparison.OrdinalIgnoreCase)))
                return false;
            if ((match & NameMatchFlags.EmailOrPhoneOnly) != 0)
                return true;

            var nameFields = (match & NameMatchFlags.All) == NameMatchFlags.PersonName ? NameFieldNames.Where(n => n != FieldWellKnownName.CompanyName)
                : (match & NameMatchFlags.All) == NameMatchFlags.CompanyName ? new[] { FieldWellKnownName.CompanyName }
                : NameFieldNames;
            var names = record.Fields.Where(f => nameFields.Contains(f.Descriptor.WellKnownName)).Select(f => f.Value as string);
            var contains = (match & NameMatchFlags.Contains) != 0;

            return AllTermsMatch(names, p.Names, contains)
                && AllTermsMatch(record.PlacesIndex, p.Places, contains)
                && AllTermsMatch(record.OthersIndex, p.Others, contains)
                // A query typed as a number or an email was matched as such above; its words are no name terms.
                && (p.TelephoneNumber != null || !string.IsNullOrEmpty(p.EmailAddress)
                    || AllTermsMatch(record.NamesIndex.Concat(record.PlacesIndex).Concat(record.OthersIndex), p.Query?.WordsOnly(), contains));
        }

        private static bool AllTermsMatch(IEnumerable<string> values, IEnumerable<string> terms, bool contains)
        {
            var wanted = terms?.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()).ToArray();
            if (wanted == null || wanted.Length == 0)
                return true;
            var texts = values.Where(v => !string.IsNullOrEmpty(v)).ToArray();
            if (contains)
                return wanted.All(t => texts.Any(v => v.Contains(t, StringComparison.CurrentCultureIgnoreCase)));
            var words = texts.SelectMany(v => v.WordsOnly()).ToArray();
            return wanted.All(t => words.Any(w => w.StartsWith(t, StringComparison.CurrentCultureIgnoreCase)));
        }
    }
}
