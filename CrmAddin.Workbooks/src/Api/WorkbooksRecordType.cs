/*
 * Turns Workbooks class metadata into a searchable address-book record type and runs contact
 * searches against it. The constructor builds the property-to-descriptor map from the built-in
 * fields, or from the class's describing field, and then adds the class's custom phone and email
 * fields. The other members read that map: Columns derives the requested column names from it, and
 * SearchAsync picks the fields to filter on by descriptor type. Search results come back as JSON
 * and are turned into records by GetAddressBookRecordFromJson. A record is kept only if it also
 * passes a local match against the search parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Common;
using EnumerableExtensions = IXRIRIX.Common.Extensions.EnumerableExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Workbooks.Api
{
    internal class WorkbooksRecordType : CrmRecordType
    {
        /// <summary>
        /// These columns are requested on every search in addition to the mapped fields; id and
        /// object_url feed GetAbrIdFromJson.
        /// </summary>
        private static readonly string[] _commonColumns = {"id", "is_deleted", "updated_at", "created_at", "object_url"};

        /// <summary>
        /// Class-specific columns appended by Columns. Only the sales lead person class gets one,
        /// sales_lead[id], which SearchAsync copies into object_url for the PersonLeadParty class.
        /// </summary>
        private readonly string[] _extraColumns;
        /// <summary>
        /// Passed to MatchesSearchParameters so the local re-check treats names as company names
        /// for the organisation class and as person names otherwise.
        /// </summary>
        private readonly AddressBookRecordExtensions.NameMatchFlags _nameMatchFlags;
        /// <summary>
        /// Holds one well-known name, CompanyName for the organisation class and ContactName
        /// otherwise; only fields mapped to it receive the name filter.
        /// </summary>
        private readonly FieldWellKnownName[] _nameSearchFields;

        internal RecordTypeMetadata Metadata { get; private set; }

        // Built-in classes take their fixed field map; custom record types map the field that
        // describes their instances. The class's phone_link and email_link custom fields are added.
        internal WorkbooksRecordType(WorkbooksAddin addin, RecordTypeMetadata metadata, RelatedDataRecordType[] relatedTypes)
            : base(addin, metadata.ControllerPath, metadata.HumanClassName, true, false, relatedTypes)
        {
            Metadata = metadata;
            var isOrg = metadata.ClassName == WorkbooksSettings.OrgClassName;
            // ToDictionary copies the shared built-in map, so the custom field entries added below
            // land only in this instance's dictionary. Without built-ins, the field named by
            // InstancesDescribedBy, or "name" when that is null, becomes the contact name. Keys
            // keep the "['column']" form throughout.
            PropertyToDescriptorMap = BuiltInFields.FromClassName.TryGetValue(metadata.ClassName, out var builtIn)
                ? builtIn.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
                : new Dictionary<string, AddressBookFieldDescriptor> { ["['" + (metadata.InstancesDescribedBy ?? "name") + "']"] = AddressBookFieldDescriptor.ContactName };
            // A custom field whose column already has an entry overwrites it, because the indexer
            // replaces rather than adds.
            foreach (var cf in metadata.CustomPhoneFields ?? Array.Empty<CustomField>())
                PropertyToDescriptorMap["['" + cf.ValueColumnName + "']"] = AddressBookFieldDescriptor.Phone.CloneWithNewName(cf.Name);
            foreach (var cf in metadata.CustomEmailFields ?? Array.Empty<CustomField>())
                PropertyToDescriptorMap["['" + cf.ValueColumnName + "']"] = AddressBookFieldDescriptor.Email.CloneWithNewName(cf.Name);
            // This is the inverse map. ToDictionary throws ArgumentException if two properties map
            // to equal descriptors, so each descriptor must appear only once in
            // PropertyToDescriptorMap.
            DescriptorToPropertyMap = PropertyToDescriptorMap.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
            // Only required fields that are also mapped count. Each field name is wrapped to match
            // the map keys, e.g. field "name" looks up "['name']".
            RequiredDescriptors = (metadata.Fields ?? Array.Empty<FieldMetadata>())
                .Where(f => f.Required && PropertyToDescriptorMap.ContainsKey("['" + f.Name + "']"))
                .Select(f => PropertyToDescriptorMap["['" + f.Name + "']"]).ToArray();
            _extraColumns = metadata.ClassName == WorkbooksSettings.SalesLeadPersonClassName ? new[] { "sales_lead[id]" } : Array.Empty<string>();
            _nameMatchFlags = isOrg ? AddressBookRecordExtensions.NameMatchFlags.CompanyName : AddressBookRecordExtensions.NameMatchFlags.PersonName;
            _nameSearchFields = new[] { isOrg ? FieldWellKnownName.CompanyName : FieldWellKnownName.ContactName };
        }

        /// <summary>
        /// Strips the "['" and "']" wrapper from each key, e.g. "['email']" becomes "email", then
        /// appends the common and extra columns. Distinct drops repeats, such as an "id" that is
        /// also mapped.
        /// </summary>
        internal string[] Columns =>
            PropertyToDescriptorMap.Keys.Select(k => k.StripPrefix("['", StringComparison.OrdinalIgnoreCase)
                .StripSuffix("']", StringComparison.OrdinalIgnoreCase)).Concat(_commonColumns).Concat(_extraColumns)
                .Distinct().ToArray();

        /// <summary>
        /// Gets the map linking the connector-specific fields to the add-in fields
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
        /// <summary>
        /// Gets the map linking the add-in-specific fields to the connector fields
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
        /// <summary>
        /// Gets the required descriptors for the this record type
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }

        /// <summary>
        /// Builds the record id as "{Id}|{id}|{object_url}", e.g. id 42 gives
        /// "{Id}|42|{object_url}". SearchAsync later parses the second segment back as a long.
        /// Missing values leave empty segments, and null or empty JSON yields null.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            if (json == null || json.Count == 0)
                return null;
                
            var subId = (string) json["id"];
            var objectUrl = (string) json["object_url"];

            return $"{Id}|{subId}|{objectUrl}";
        }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // A non-empty picture string is downloaded through WorkbooksAddin.DownloadPhoto; null
            // or empty values fall through to the base conversion.
            if (descriptor.WellKnownName == FieldWellKnownName.Picture)
            {
                string s = value as string;
                if (s != null && !string.IsNullOrEmpty(s))
                    return new AddressBookField(descriptor, WorkbooksAddin.DownloadPhoto(s));
            }

            return base.GetAddressBookField(descriptor, value);
        }

        /// <summary>
        /// Builds a list of filters plus a boolean query over their 1-based positions. Each
        /// criterion adds one group, the fields inside a group are OR-ed, and the groups are AND-ed
        /// at the end. The server's results are then re-checked locally.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = (WorkbooksAddin) Addin;
            var results = new List<AddressBookRecord>();
            var filters = new List<SearchFilter>(); // List of field filters (="ct", "eq", etc)
            var filtersToAnd = new List<string>(); // List of indices to AND together

            // Adds one filter per field, with their indices OR-ed together
            void AddFilters(string[] fields, string filterType, object criteria)
            {
                foreach (var field in fields)
                {
                    filters.Add(new SearchFilter
                    {
                        Field = field.StripPrefix("['", StringComparison.OrdinalIgnoreCase)
                            .StripSuffix("']", StringComparison.OrdinalIgnoreCase), FilterType = filterType,
                        Criteria = criteria
                    });
                }

                // After adding n filters, the new ones hold positions Count-n+1 to Count. E.g. 2
                // existing filters plus 3 fields gives "(3 OR 4 OR 5)". A single field stays bare,
                // and an empty field list adds nothing to filtersToAnd.
                var indices = string.Join(" OR ", Enumerable.Range(filters.Count - fields.Length + 1, fields.Length));
                if (fields.Length > 1)
                    filtersToAnd.Add("(" + indices + ")");
                else if (fields.Length != 0)
                    filtersToAnd.Add(indices);
            }

            // Special-case a supplied Id
            if (!string.IsNullOrEmpty(searchParameters.Id) && searchParameters.Id.StartsWith(Id + "|") &&
                long.TryParse(searchParameters.Id.Split('|')[1], out var id))
            {
                // Only ids of this type whose second segment parses as a long are used, e.g.
                // "{Id}|42|..." filters id eq 42; any other id adds no filter.
                AddFilters(WorkbooksSettings.IdOnly, "eq", id);
            }

            // Special-case an email address
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // Every mapped email field gets an equality filter, OR-ed together, so a match on
                // any one of them is enough.
                var emailFields = PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Email)
                    .Select(kvp => kvp.Key).ToArray();
                AddFilters(emailFields, "eq", searchParameters.EmailAddress);
            }

            // Special-case a phone number
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                var phoneFields = PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Phone)
                    .Select(kvp => kvp.Key).ToArray();
                // The mode chooses which rendering of the number is compared for equality. A mode
                // other than the four named here adds no phone filter.
                if (addin.Settings.PhoneSearchMode == "E.164")
                {
                    AddFilters(phoneFields, "eq", searchParameters.TelephoneNumber.E164);
                }
                else if (addin.Settings.PhoneSearchMode == "Unformatted")
                {
                    AddFilters(phoneFields, "eq", searchParameters.TelephoneNumber.Tel);
                }
                else if (addin.Settings.PhoneSearchMode == "Formatted")
                {
                    AddFilters(phoneFields, "eq", searchParameters.TelephoneNumber.DisplayTel);
                }
                else if (addin.Settings.PhoneSearchMode == "Tokens")
                {
                    // Eg. a search for 07777 111111 will find 07777111111
                    var tokens = new List<string>();

                    void AddToken(string token)
                    {
                        // Only a leading token is checked, and only when the displayed number has
                        // no "+". With no StdAccess, the fallback "X" can never start a digit-only
                        // token, so nothing is stripped. While tokens is still empty, a dropped
                        // short token leaves the next token subject to the same check.
                        if (tokens.Count == 0 && !searchParameters.TelephoneNumber.DisplayTel.StartsWith("+") &&
                            token.StartsWith(
                                searchParameters.TelephoneNumber.FormattingArea?.Country?.StdAccess
                                    .OrDefaultIfNullOrEmpty("X") ?? "X"))
                        {
                            // The first token is prefixed with the country code, strip it
                            token = token.Substring(
                                searchParameters.TelephoneNumber.FormattingArea.Country.StdAccess.Length);
                        }

                        // Tokens of one character or fewer are discarded, including a first token
                        // that shrinks that far after stripping.
                        if (token.Length > 1)
                            tokens.Add(token);
                    }

                    // ndx holds the start of the current digit run, or -1 between runs. Each
                    // non-digit closes a run, e.g. "07777 111111" yields "07777" and "111111".
                    var ndx = -1;
                    for (var i = 0; i < searchParameters.TelephoneNumber.DisplayTel.Length; i++)
                    {
                        if (!char.IsDigit(searchParameters.TelephoneNumber.DisplayTel[i]))
                        {
                            // Non-digit
                            if (ndx > -1)
                            {
                                // End of a token
                                AddToken(searchParameters.TelephoneNumber.DisplayTel.Substring(ndx, i - ndx));
                                ndx = -1;
                            }

                            continue;
                        }

                        // Digit
                        if (ndx == -1)
                        {
                            // Start of a token
                            ndx = i;
                        }
                    }

                    // A number that ends in a digit leaves its last run open after the loop.
                    if (ndx > -1)
                    {
                        // Add the last token
                        AddToken(searchParameters.TelephoneNumber.DisplayTel.Substring(ndx));
                    }

                    // Construct a sub-search where all the parts must be present, but in any order.
                    var subSearch = new StringBuilder();
                    // Each phone field gets one "ct" filter per token, and these are AND-ed, so
                    // every token must appear in that field but in any order.
                    foreach (var phoneField in phoneFields)
                    {
                        foreach (var token in tokens)
                        {
                            filters.Add(new SearchFilter
                            {
                                Field = phoneField.StripPrefix("['", StringComparison.OrdinalIgnoreCase)
                                    .StripSuffix("']", StringComparison.OrdinalIgnoreCase), FilterType = "ct",
                                Criteria = token
                            });
                        }

                        if (tokens.Count > 1)
                            subSearch.Append('(');
                        subSearch.Append(string.Join(" AND ", Enumerable.Range(filters.Count - tokens.Count + 1,
                            tokens.Count))); // Eg. '1 AND 2 AND 3'
                        if (tokens.Count > 1)
                            subSearch.Append(')');
                        subSearch.Append(" OR "); // Concats all searches across number fields into one OR search
                    }

                    // For two number fields and three tokens the query becomes eg. '((1 AND 2 AND 3) OR (4 AND 5 AND 6))'
                    if (phoneFields.Length > 0)
                        filtersToAnd.Add("(" + subSearch.ToString(0, subSearch.Length - 4) + ")");
                }
            }

            // Special-case names
            string namesSearch = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            // Each list is trimmed, with empty entries skipped, and joined with spaces into a
            // single criterion.
            if (!string.IsNullOrEmpty(namesSearch))
            {
                var fields = PropertyToDescriptorMap.Where(kvp => _nameSearchFields.Contains(kvp.Value.WellKnownName))
                    .Select(kvp => kvp.Key).ToArray();
                // Only fields mapped to the well-known names in _nameSearchFields get the "bg"
                // filter.
                AddFilters(fields, "bg", namesSearch);
            }

            // Special-case places
            string placesSearch = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(placesSearch))
            {
                var fields = PropertyToDescriptorMap
                    .Where(kvp => CrmAddin.Common.Helpers.AddressFwkns.Contains(kvp.Value.WellKnownName))
                    .Select(kvp => kvp.Key).ToArray();
                AddFilters(fields, "ct", placesSearch);
            }

            // Special-case others
            string othersSearch = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(othersSearch))
            {
                var fields = PropertyToDescriptorMap
                    .Where(kvp => CrmAddin.Common.Helpers.OtherFwkns.Contains(kvp.Value.WellKnownName))
                    .Select(kvp => kvp.Key).ToArray();
                AddFilters(fields, "ct", othersSearch);
            }

            // With no filters, the method returns an empty list rather than sending an unfiltered
            // search.
            if (filters.Count == 0)
            {
                Logger.Warning("Nothing valid to search for.");
                return results;
            }
            
            // E.g. an id plus two email fields gives "1 AND (2 OR 3)".
            string query = string.Join(" AND ", filtersToAnd);

            var response = await addin.Client.SearchAsync(Id, Columns, query, 0, 100, filters.ToArray()).ConfigureAwait(false);
            foreach (var item in response.Data)
            {
                // Clearing image_url keeps picture data out of the records when pictures were not
                // asked for.
                if (!searchParameters.WithPictures)
                    item["image_url"] = null;
                // Copies sales_lead[id], which Columns requests only for the sales lead person
                // class, into object_url, so the id built by GetAbrIdFromJson carries it.
                if (Metadata.ClassName == "Private::Crm::PersonLeadParty")
                    item["object_url"] = item["sales_lead[id]"]; // This is what a subsequent show call will need to display the record in the Outlook add-in
                var record = GetAddressBookRecordFromJson(item);
                // The server filters are only a first pass; each record must also pass the local
                // match using _nameMatchFlags.
                if (record.MatchesSearchParameters(searchParameters, _nameMatchFlags))
                {
                    results.Add(record);
                    // Collecting stops once the count exceeds Offset+Count, e.g. offset 0 and
                    // count 10 stops at the eleventh match.
                    if (results.Count > searchParameters.Offset + searchParameters.Count)
                        break;
                }
            }
            return results;
        }
    }
}
