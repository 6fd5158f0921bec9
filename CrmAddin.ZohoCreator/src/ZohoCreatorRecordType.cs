/*
 * Exposes a Zoho Creator report as an address-book record type. The constructor turns the report's
 * field list into property/descriptor maps and per-type search field lists, and those drive every
 * later call. SearchAsync either fetches one record by ID or builds a criteria string with
 * AddCriteria and pages through GetRecordsAsync with a cursor, applying offset and count itself.
 * CacheAsync reads unfiltered pages at the maximum page size, and AddAsync validates, converts and
 * posts a new record. Every request lists only the top-level field link names taken from the
 * PropertyToDescriptorMap keys.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using CrmAddin.ZohoCreator.Api;

namespace CrmAddin.ZohoCreator
{
    public class ZohoCreatorRecordType : CrmRecordType
    {
        private readonly ZohoCreatorAddin _addin;
        private readonly ZCField[] _fields;
        /// <summary>
        /// Keyed by field type, these are the property paths that AddCriteria searches in. The LINQ
        /// queries are deferred and run over _fields each time they are enumerated.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.IEnumerable<string>> _searchFieldNames;

        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;
        protected override string IdProperty => "ID";
        protected override System.Collections.Generic.Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
        protected override System.Collections.Generic.Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }

        internal ZohoCreatorRecordType(ZohoCreatorAddin addin, string displayName, ZCField[] fields)
            : base(addin, addin.Settings.ReportLinkName, displayName, true, false)
        {
            _addin = addin;
            _fields = fields;
            // Name fields are searched on first and last name, and address fields on five
            // sub-parts; postal_code is mapped for reading but not searched.
            _searchFieldNames = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.IEnumerable<string>>
            {
                [29] = _fields
                    .Where(f => f.Type == 29)
                    .Select(f => f.LinkName)
                    .SelectMany(fn => new string[] { fn + ".first_name", fn + ".last_name" }),
                [30] = _fields
                    .Where(f => f.Type == 30)
                    .Select(f => f.LinkName)
                    .SelectMany(fn => new string[]
                    {
                        fn + ".country",
                        fn + ".district_city",
                        fn + ".address_line_1",
                        fn + ".address_line_2",
                        fn + ".state_province",
                    }),
                [3] = _fields
                    .Where(f => f.Type == 3)
                    .Select(f => f.LinkName),
                [27] = _fields
                    .Where(f => f.Type == 27)
                    .Select(f => f.LinkName),
                [17] = _fields
                    .Where(f => f.Type == 17)
                    .Select(f => f.LinkName),
            };
            PropertyToDescriptorMap = new System.Collections.Generic.Dictionary<string, AddressBookFieldDescriptor>();
            DescriptorToPropertyMap = new System.Collections.Generic.Dictionary<AddressBookFieldDescriptor, string>();
            // Keys in PropertyToDescriptorMap are the JSON paths read from a record, and keys in
            // DescriptorToPropertyMap are the descriptors written back when creating one. Types
            // without a case here are not mapped at all.
            foreach (var field in _fields)
            {
                switch (field.Type)
                {
                    case 29:
                        // Only the first type-29 field becomes the contact name, because this
                        // lookup finds the descriptor already added by an earlier one.
                        var existing = PropertyToDescriptorMap.FirstOrDefault(kvp => kvp.Value.WellKnownName == FieldWellKnownName.ContactName).Key;
                        if (existing != null)
                        {
                            Logger.Warning($"Ignoring name field '{field.LinkName}' because of existing name field '{existing}'.");
                            // This break leaves the switch, so the later name field adds no
                            // entries.
                            break;
                        }

                        // The display value is read as the full name, but writes go to the
                        // separate last_name and first_name sub-properties.
                        PropertyToDescriptorMap[field.LinkName + ".zc_display_value"] = AddressBookFieldDescriptor.ContactName.ButWithName(field.DisplayName);
                        DescriptorToPropertyMap[AddressBookFieldDescriptor.LastName] = field.LinkName + ".last_name";
                        DescriptorToPropertyMap[AddressBookFieldDescriptor.FirstName] = field.LinkName + ".first_name";
                        break;

                    case 3:
                        var emailDescr = AddressBookFieldDescriptor.Email.ButWithName(field.DisplayName);
                        PropertyToDescriptorMap[field.LinkName] = emailDescr;
                        DescriptorToPropertyMap[emailDescr] = field.LinkName;
                        break;

                    // Address parts, pictures and website URLs appear only in the read map, so
                    // they are never written by AddAsync and never count as required.
                    case 30:
                        PropertyToDescriptorMap[field.LinkName + ".country"] = AddressBookFieldDescriptor.Country;
                        PropertyToDescriptorMap[field.LinkName + ".district_city"] = AddressBookFieldDescriptor.City;
                        PropertyToDescriptorMap[field.LinkName + ".address_line_1"] = AddressBookFieldDescriptor.Street;
                        PropertyToDescriptorMap[field.LinkName + ".address_line_2"] = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2");
                        PropertyToDescriptorMap[field.LinkName + ".state_province"] = AddressBookFieldDescriptor.State;
                        PropertyToDescriptorMap[field.LinkName + ".postal_code"] = AddressBookFieldDescriptor.PostalCode;
                        break;

                    case 18:
                        PropertyToDescriptorMap[field.LinkName] = AddressBookFieldDescriptor.Picture.ButWithName(field.DisplayName);
                        break;

                    case 27:
                        var phoneDescr = AddressBookFieldDescriptor.Phone.ButWithName(field.DisplayName);
                        PropertyToDescriptorMap[field.LinkName] = phoneDescr;
                        DescriptorToPropertyMap[phoneDescr] = field.LinkName;
                        break;

                    case 17:
                        PropertyToDescriptorMap[field.LinkName + ".url"] = AddressBookFieldDescriptor.Website.ButWithName(field.DisplayName);
                        break;
                }
            }

            // A descriptor is required when the field that owns its property is mandatory. Adding
            // "." to both sides matches whole link-name segments: "Name.last_name." starts with
            // "Name." but not with "Name2.". A property with no matching field is not required.
            RequiredDescriptors = DescriptorToPropertyMap
                .Where(kvp => _fields.FirstOrDefault(f => (kvp.Value + ".").StartsWith(f.LinkName + "."))?.Mandatory ?? false)
                .Select(kvp => kvp.Key)
                .ToArray();
        }

        public override async Task<System.Collections.Generic.IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var results = new System.Collections.Generic.List<AddressBookRecord>();
            // Cuts each property path at its first dot to get the top-level link name:
            // "Name.zc_display_value" gives "Name", and "Email" (no dot, so the added "." is found
            // at its end) stays "Email". The six address paths all give the same link name.
            var fields = PropertyToDescriptorMap.Keys.Select(p => p.Substring(0, (p + ".").IndexOf('.')));
            // An ID search bypasses all criteria and returns either one record or an empty list.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var json = await _addin.Client.GetRecordAsync(searchParameters.Id, fields).ConfigureAwait(false);
                if (json != null)
                {
                    results.Add(GetAddressBookRecordFromJson(json));
                }

                return results;
            }

            var criteria = new StringBuilder();
            // The && chain stops at the first AddCriteria that returns false, meaning a value was
            // given for a kind of field this report lacks. The search then returns nothing rather
            // than ignoring that value.
            var allSearchedFieldsExist = AddCriteria(criteria, searchParameters.EmailAddress, _searchFieldNames[3])
                && AddCriteria(criteria, searchParameters.Names.SelectNonEmptyAndTrim(), _searchFieldNames[29])
                && AddCriteria(criteria, searchParameters.Places.SelectNonEmptyAndTrim(), _searchFieldNames[30])
                && AddCriteria(criteria, searchParameters.TelephoneNumber?.E164, _searchFieldNames[27], true)
                && AddCriteria(criteria, searchParameters.Others.SelectNonEmptyAndTrim(), _searchFieldNames[17]);
            if (!allSearchedFieldsExist)
            {
                return results;
            }

            // Every criteria group ends in "&&", so the last two characters are dropped; with no
            // groups the query is null and the records are not filtered.
            var query = criteria.Length >= 2 ? criteria.ToString(0, criteria.Length - 2) : null;
            var skipped = 0;
            var cursor = "";
            // The page size grows with how many records must be passed through: Count + Offset up
            // to 200 gives 200, 201–500 gives 500, and more gives 1000; e.g. Count 50 and Offset
            // 180 make 230, so pages of 500.
            var limit = searchParameters.Count + searchParameters.Offset > 200
                ? searchParameters.Count + searchParameters.Offset > 500 ? 1000 : 500 : 200;
            while (results.Count < searchParameters.Count)
            {
                var page = await _addin.Client.GetRecordsAsync(query, fields, cursor, limit);
                // The offset is applied here on the client, counting skipped records across pages,
                // since each request starts from the cursor rather than a position.
                foreach (var record in page.Data)
                {
                    if (skipped < searchParameters.Offset)
                    {
                        skipped++;
                        continue;
                    }

                    // Without pictures, the type-18 properties are removed before mapping, so
                    // GetFieldValue never sees an image value and no picture is fetched.
                    if (!searchParameters.WithPictures)
                    {
                        foreach (var f in _fields.Where(f => f.Type == 18))
                        {
                            if (record.ContainsKey(f.LinkName))
                            {
                                record.Remove(f.LinkName);
                            }
                        }
                    }
                    results.Add(GetAddressBookRecordFromJson(record));
                    // Stops mid-page once Count is reached; the while condition then ends the loop
                    // too.
                    if (!(results.Count < searchParameters.Count))
                    {
                        break;
                    }
                }

                // An empty cursor means the last page was read, so the loop ends even with fewer
                // than Count results.
                if (string.IsNullOrEmpty(page.NextCursor))
                {
                    break;
                }

                cursor = page.NextCursor;
            }

            return results;
        }

        /// <summary>
        /// Fetches one unfiltered page at the maximum page size starting from the given cursor; the
        /// caller continues by passing back the returned NextCursor.
        /// </summary>
        internal async Task<ZCListResponse> CacheAsync(string cursor)
        {
            var fields = PropertyToDescriptorMap.Keys.Select(p => p.Substring(0, (p + ".").IndexOf('.')));
            return await _addin.Client.GetRecordsAsync(null, fields, cursor, ZohoCreatorSettings.MaxPageSize).ConfigureAwait(false);
        }

        private static bool AddCriteria(StringBuilder criteria, string value, System.Collections.Generic.IEnumerable<string> fieldNames, bool equals = false)
        {
            return AddCriteria(criteria, new[] { value }, fieldNames, equals);
        }

        /// <summary>
        /// Appends one "(...)&amp;&amp;" group for each non-empty value, ORing that value across
        /// all field names, so several values must all match. Returns true when nothing needs to be
        /// added or it was added, and false only when there are values but no fields.
        /// </summary>
        private static bool AddCriteria(
            StringBuilder criteria,
            System.Collections.Generic.IEnumerable<string> values,
            System.Collections.Generic.IEnumerable<string> fieldNames,
            bool equals = false)
        {
            if (values == null || !values.Any(v => !string.IsNullOrEmpty(v)))
            {
                return true; // No values to search for.
            }

            if (!fieldNames.Any())
            {
                return false; // There are values to search for, but no fields to search in.
            }

            foreach (var value in values)
            {
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // Backslashes are doubled before quotes are escaped; the other order would double
                // the backslashes just added for the quotes.
                var escaped = value.Replace("\\", "\\\\").Replace("\"", "\\\"");
                criteria.Append('(');
                foreach (var fn in fieldNames)
                {
                    if (equals)
                    {
                        // Exact match is used for the E.164 phone number, and contains for every
                        // other search.
                        criteria.Append(fn + "=\"" + escaped + "\"||");
                    }
                    else
                    {
                        criteria.Append(fn + ".contains(\"" + escaped + "\")||");
                    }
                }

                // Swaps the trailing "||" for ")&&": value Ann with fields N.first_name and
                // N.last_name gives (N.first_name.contains("Ann")||N.last_name.contains("Ann"))&&.
                criteria.Remove(criteria.Length - 2, 2).Append(")&&");
            }

            return true;
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // SelectToken follows dotted paths into nested objects, e.g. "Name.zc_display_value";
            // a missing token casts to a null string.
            var value = json.SelectToken(property);
            if (descriptor.FieldType == FieldType.Image && !string.IsNullOrEmpty((string)value))
            {
                // For a non-empty image value, the result of GetPictureAsync is returned as is,
                // without awaiting it, in place of the stored value.
                return _addin.Client.GetPictureAsync((string)value);
            }
            return base.GetFieldValue(descriptor, property, json);
        }

        internal async Task<AddressBookRecord> AddAsync(AddressBookRecord addressBookRecord)
        {
            // Required fields are checked before any JSON is built or any request is sent.
            EnsureRequiredFieldsAreSet(addressBookRecord);
            JObject json = GetJsonFromAddressBookRecord(addressBookRecord);
            // ToArray makes the top-level link name list concrete before it is passed to the
            // client.
            var fields = PropertyToDescriptorMap.Keys.Select(p => p.Substring(0, (p + ".").IndexOf('.'))).ToArray();
            json = await _addin.Client.AddRecordAsync(fields, json).ConfigureAwait(false);
            // The record is rebuilt from the JSON the client returns, not from the JSON that was
            // sent.
            return GetAddressBookRecordFromJson(json);
        }
    }
}
