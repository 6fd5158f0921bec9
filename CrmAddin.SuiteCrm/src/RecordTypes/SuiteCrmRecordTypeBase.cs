/*
 * Shared logic for SuiteCRM record types: building attribute maps, converting between CRM JSON and
 * address-book records, and searching the V8 module endpoint. The constructor adds one custom
 * phone descriptor per configured phone field to both maps and then fixes the list of fields to
 * request. SearchAsync either fetches a single record by id or builds LIKE filters from phone,
 * email, name and place terms. It then walks pages of results, keeping only records that also pass
 * MatchesSearchParameters. String values are HTML-decoded when read and HTML-encoded when written.
 */
using CrmAddin.SuiteCrm.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using Web = System.Web;

namespace CrmAddin.SuiteCrm.RecordTypes
{
    internal abstract class SuiteCrmRecordTypeBase : CrmRecordType
    {
        protected abstract string[] SearchableNameAttributeNames { get; }

        /// <summary>
        /// Comma-separated read-map keys sent as fields[Module] so responses carry only mapped
        /// attributes.
        /// </summary>
        internal string FieldNamesCsv { get; }

        /// <summary>
        /// Record ids take the form Module/recordId, for example Leads/abc when Id is Leads;
        /// SearchAsync checks this prefix.
        /// </summary>
        protected override string IdFormat => $"{Id}/{{0}}";

        public override bool SupportsCreatePhoneActivityAndEdit => true;

        public override bool SupportsShowRecordInEditMode => true;

        public SuiteCrmRecordTypeBase(SuiteCrmAddin addin, string id, string name,
            string[] phoneFieldNames, bool canCreate = false, RelatedDataRecordType[] relatedDataRecordTypes = null)
            : base(addin, id, name, canCreate, false, relatedDataRecordTypes)
        {
            // Read once here; it decides how SearchAsync pages through OR-filtered results.
            _workAroundBug8492 = addin.Settings.UseFilterOperatorWorkaround;

            // add the phone fields
            foreach (string field in phoneFieldNames)
            {
                string displayName = field.Replace('_', ' ');
                // For example, phone_work becomes "phone work" and then "Phone work"; a
                // one-character name is left unchanged.
                if (displayName.Length > 1) displayName = $"{char.ToUpper(displayName[0])}{displayName.Substring(1)}";
                var descriptor = new AddressBookFieldDescriptor(field, FieldType.Phone,
                    wellKnownName: FieldWellKnownName.Custom, name: displayName, ordinal: int.MaxValue);
                // Indexer assignment overwrites, so a configured field such as phone_work replaces
                // any fixed descriptor a derived map gave it.
                PropertyToDescriptorMap[field] = descriptor;
                DescriptorToPropertyMap[descriptor] = field;
            }

            // Built once, after the phone fields are added, so mappings added later by a derived
            // constructor are left out.
            FieldNamesCsv = string.Join(",", PropertyToDescriptorMap.Keys);
        }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // CRM values arrive HTML-encoded, e.g. "&amp;" becomes "&"; this pairs with the
            // encoding in GetJsonFromAddressBookRecord.
            if (value is string strValue && !string.IsNullOrEmpty(strValue))
            {
                return base.GetAddressBookField(descriptor, Web.HttpUtility.HtmlDecode(strValue));
            }
            return base.GetAddressBookField(descriptor, value);
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var result = base.GetJsonFromAddressBookRecord(abr);
            foreach (JProperty prop in result.Properties())
            {
                // Only string values are encoded, so "A & B" is sent as "A &amp; B"; numbers,
                // booleans and nulls pass through unchanged.
                if (prop.Value.Type == JTokenType.String) prop.Value = Web.HttpUtility.HtmlEncode((string)prop.Value);
            }
            return result;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = (SuiteCrmAddin)Addin;

            var query = Web.HttpUtility.ParseQueryString("");
            query[$"fields[{Id}]"] = FieldNamesCsv;

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // An id belonging to another module cannot be one of this type's records, so
                // nothing is requested.
                if (!searchParameters.Id.StartsWith($"{Id}/")) return Enumerable.Empty<AddressBookRecord>();
                try
                {
                    var suiteCrmRecord = await addin.Client.GetRecordAsync($"{searchParameters.Id}?{query.XamarinSafeQueryToString()}").ConfigureAwait(false);
                    // Copies the record id into the attributes so the converted address-book
                    // record carries it.
                    suiteCrmRecord.Attributes["id"] = suiteCrmRecord.Id;
                    return new[] { GetAddressBookRecordFromJson(suiteCrmRecord.Attributes) };
                }
                catch (SuiteCrmApiException x) when (x.Status == 400)
                {
                    Logger.Error($"Search by id {searchParameters.Id} returned an error: {x.Message}");
                    return Enumerable.Empty<AddressBookRecord>();
                }
            }

            // Becomes true once any single filter spans more than one attribute, and then all
            // filters are joined by OR.
            bool useOrFilter = false;

            if (searchParameters.TelephoneNumber is object)
            {
                // Digits are joined with %, so 123 becomes 1%2%3 and the filter %1%2%3%. Stored
                // numbers with spaces or dashes between the digits still match.
                string digits = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.ToCharArray());
                var telFields = PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Phone).Select(kvp => kvp.Key);
                useOrFilter |= AddLikeFilter(query, telFields, digits);
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                var emailFields = PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Email).Select(kvp => kvp.Key);
                useOrFilter |= AddLikeFilter(query, emailFields, searchParameters.EmailAddress);
            }

            // or the first and last name combined - because each is returned in its' own set of NameValues
            string nameValue = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(nameValue))
            {
                // The same joined text is matched against each name attribute, for example "Ann
                // Lee" against first_name, last_name and account_name.
                useOrFilter |= AddLikeFilter(query, SearchableNameAttributeNames, nameValue);
            }

            // or the place searching using similar approach
            var placeValue = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(placeValue))
            {
                // Any mapped attribute containing _address_ counts as a place field, for example
                // primary_address_city.
                var placeFields = PropertyToDescriptorMap.Keys
                    .Where(k => k.Contains("_address_"));
                useOrFilter |= AddLikeFilter(query, placeFields, placeValue);
            }

            // No filter entries means no usable search term, for example a phone-only search on a
            // type without phone fields. In that case nothing is requested.
            if (!query.AllKeys.Any(k => k.StartsWith(FilterKeyName)))
            {
                Logger.Warning($"No searchable attributes for search: {searchParameters}.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            // Matches are collected up to Count plus Offset. For example, Count 10 and Offset 20
            // collect up to 30, and none are skipped here.
            var pageLimit = searchParameters.Count + searchParameters.Offset;

            var results = new List<AddressBookRecord>();

            int pageNumber = 1;
            // With the workaround on and an OR filter, pages use the cache size and are walked by
            // page number. Otherwise one page as large as pageLimit is requested.
            query[PageSizeKeyName] = (((_workAroundBug8492 & useOrFilter) ? SuiteCrmSettings.CachePageSize : pageLimit)).ToString();
            query[PageNumberKeyName] = pageNumber.ToString();
            // OR is needed once a term spans several attributes; otherwise all single-attribute
            // filters must match together.
            query[FilterOperatorKeyName] = useOrFilter ? OperatorOrValueName : OperatorAndValueName;

            string url = $"module/{Id}?{query.XamarinSafeQueryToString()}";

            // Ends when enough matches are gathered or no further page URL was produced.
            while (results.Count < pageLimit && !string.IsNullOrEmpty(url))
            {
                var response = await addin.Client.GetRecordsAsync(url).ConfigureAwait(false);

                foreach (var suiteCrmRecord in response.Data)
                {
                    suiteCrmRecord.Attributes["id"] = suiteCrmRecord.Id;
                    var abr = GetAddressBookRecordFromJson(suiteCrmRecord.Attributes);
                    // Server LIKE filters are broad, so each record is checked again against the
                    // full search parameters.
                    if (abr.MatchesSearchParameters(searchParameters))
                    {
                        results.Add(abr);
                        // Returns as soon as pageLimit matches exist, without reading the rest of
                        // the page.
                        if (results.Count >= pageLimit) return results; // found enough
                    }
                }

                // Strips the V8/ prefix from the next link so it matches the relative paths used
                // above. A missing Links or Next ends paging unless the workaround step below
                // applies.
                url = response.Links?.Next?.StripPrefix("V8/", StringComparison.OrdinalIgnoreCase);

                // The SuiteCrm API V8 lets you OR the filters for various attributes together so we do for phone number which has to look in the type specific fields rather than general ones
                // But there appears to be a bug in SuiteCrm that if you try and OR them it short circuits the order clause so the results are confusing and look as though they're not sorted by
                // id descending.
                //
                // So this iterates over pages of results and applies a further filter based on the search - accumulating 
                // acceptable results until we have <count> or we get a short page.
                //
                // As at SuiteCrm 7.9 we think this bug is fixed so there is a bug8492 workaround setting in app.config if needed.
                if (url == null && useOrFilter && _workAroundBug8492)
                {
                    // With the workaround, a missing next link after a non-empty page moves on to
                    // the next page number in the same query. An empty page leaves url null and
                    // stops the loop.
                    if ((response.Data?.Length ?? 0) > 0)
                    {
                        query[PageNumberKeyName] = (++pageNumber).ToString();
                        url = $"module/{Id}?{query.XamarinSafeQueryToString()}";
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Writes one filter[attribute][LIKE] entry per attribute, each with the value %value%.
        /// </summary>
        private static bool AddLikeFilter(NameValueCollection query, IEnumerable<string> attributeNames, string value)
        {
            foreach (var attributeName in attributeNames ?? Enumerable.Empty<string>())
                query[$"{FilterKeyName}[{attributeName}][LIKE]"] = $"%{value}%";

            // One attribute gives false, so a search whose terms each hit a single attribute keeps
            // AND; two or more give true.
            return attributeNames.Count() > 1;
        }
        private readonly bool _workAroundBug8492;

        private const string FilterKeyName = "filter";
        private const string FilterOperatorKeyName = FilterKeyName + "[operator]";
        private const string PageSizeKeyName = "page[size]";
        private const string PageNumberKeyName = "page[number]";
        private const string OperatorOrValueName = "or";
        private const string OperatorAndValueName = "and";

        /// <summary>
        /// Named variants of the phone descriptor that derived types use as map values, for example
        /// PhoneWork in the lead read map.
        /// </summary>
        protected static readonly AddressBookFieldDescriptor PhoneOffice = AddressBookFieldDescriptor.Phone.ButWithName("Office");
        protected static readonly AddressBookFieldDescriptor PhoneAlternate = AddressBookFieldDescriptor.Phone.ButWithName("Alternate");
        protected static readonly AddressBookFieldDescriptor PhoneHome = AddressBookFieldDescriptor.Phone.ButWithName("Home");
        protected static readonly AddressBookFieldDescriptor PhoneMobile = AddressBookFieldDescriptor.Phone.ButWithName("Mobile");
        protected static readonly AddressBookFieldDescriptor PhoneWork = AddressBookFieldDescriptor.Phone.ButWithName("Work");
        protected static readonly AddressBookFieldDescriptor PhoneOther = AddressBookFieldDescriptor.Phone.ButWithName("Other");
    }
}
