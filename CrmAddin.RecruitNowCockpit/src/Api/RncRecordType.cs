/*
 * Shared base for Cockpit record types. Subclasses supply the field maps and required descriptors,
 * and this class reads special fields, searches, fetches by id and creates. Search either fetches
 * one record from an id, or pages through server results using a single filter. While paging it
 * drops hits that don't contain every name term, then builds full or lightweight records. Outgoing
 * JSON gets the configured owner, and phone strings become number objects. The addin passed in
 * supplies the API client, the phone parser and the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

using Newtonsoft.Json.Linq;

using CrmAddin.Common;

using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <inheritdoc />
    /// <summary>
    ///     An abstract base class for any record type in the RecruitNow cockpit HoneyComb server.
    /// </summary>
    internal abstract class RncRecordType : CrmRecordType
    {
        protected readonly RecruitNowCockpitAddin _cockpit;

        /// <summary>
        /// Defaults to the lower-cased resource id, e.g. "Candidates" gives "candidates".
        /// Subclasses can override it.
        /// </summary>
        internal virtual string PopPath => Id.ToLower();

        /// <summary>
        /// Record ids take the form resource/id, e.g. "Candidates/{0}".
        /// </summary>
        protected override string IdFormat => $"{Id}/{{0}}";

        protected RncRecordType(RecruitNowCockpitAddin addin, string id, string name,
            RelatedDataRecordType[] relatedDataRecordTypes = null)
            : base(addin, id, name, true, false, relatedDataRecordTypes)
        {
            _cockpit = addin;
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // Joins the value with its sibling "<property>Suffix". Trim removes the joining space
            // when either part is missing, so two missing parts give an empty string.
            if (descriptor == AddressBookFieldDescriptor.Building)
            {
                var name = (string) json.SelectToken($"{property}");
                var suffix = (string) json.SelectToken($"{property}Suffix");
                
                return $"{name} {suffix}".Trim();
            }
            // Invalid base64 throws and is only logged. An empty string decodes to zero bytes.
            // Both cases return null instead of an image.
            if (descriptor == AddressBookFieldDescriptor.Picture)
            {
                try
                {
                    var base64 = (string) json.SelectToken($"{property}");
                    if (base64 != null)
                    {
                        var rawData = Convert.FromBase64String(base64);
                        if (rawData.Length > 0)
                            return new RawImage(rawData);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Failed to read picture: {ex.Message}");
                }

                return null;
            }
            // Non-empty notes are treated as HTML and returned as plain text. Null or empty notes
            // fall through to the base value.
            if (descriptor == AddressBookFieldDescriptor.Notes &&
                base.GetFieldValue(descriptor, property, json) is string s && !String.IsNullOrEmpty(s))
            {
                CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(s, out var plaintext);
                return plaintext;
            }

            return base.GetFieldValue(descriptor, property, json);
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var results = new List<AddressBookRecord>();
            var getDataTasks = new List<Task<AddressBookRecord>>();

            /* If this happens, it must have been via related record display. Related records are used to display 
             * this record type ONLY. */
            if (!String.IsNullOrEmpty(searchParameters.Id))
            {
                // The resource prefix may sit anywhere in the id, and only the text after it is
                // fetched. For example, "x/Candidates/123" with Id "Candidates" fetches "123". If
                // the prefix is absent, nothing is fetched and the result is empty.
                var startIndex = searchParameters.Id.IndexOf($"{Id}/");
                if (startIndex != -1) // Should always be true
                    getDataTasks.Add(GetData(searchParameters.Id.Substring(startIndex + Id.Length + 1),
                        searchParameters.WithPictures));
            }
            else
            {
                // Blank names are dropped and the rest trimmed. These terms also filter hits on
                // each page below.
                var names = searchParameters.Names.SelectNonEmptyAndTrim().ToArray();
                // Only the first non-blank criterion is sent, in order: phone, email, names,
                // places, others. Several names become one quoted phrase with a trailing wildcard,
                // e.g. "Jan" and "Smit" give "\"Jan Smit*\"". If every criterion is blank the
                // filter is null and no filter is sent.
                var filter = new[]
                {
                    searchParameters.TelephoneNumber?.E164,
                    searchParameters.EmailAddress,
                    names.Length > 1 ? $"\"{String.Join(" ", names)}*\"" : names.FirstOrDefault(),
                    String.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()),
                    String.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim())
                }
                .FirstOrDefault(f => !String.IsNullOrWhiteSpace(f));

                var start = 0;
                // Only lightweight records are added inside the loop. When hits are queued for
                // full fetching instead, the count stays put and paging continues until the
                // server's total is reached.
                while (results.Count < searchParameters.Offset + searchParameters.Count)
                {
                    var page = await _cockpit.Client.SearchAsync(Id, filter, start, 1000).ConfigureAwait(false);

                    foreach (var result in page.Results)
                    {
                        // Every name term must appear in the hit's name, ignoring case.
                        if (names.Any(n => !result.Name.Contains(n, StringComparison.OrdinalIgnoreCase)))
                            continue;

                        // Full records are fetched when there is no query text or when pictures
                        // are wanted. Otherwise a cheap record is built from the hit's name plus
                        // the searched phone number.
                        if (String.IsNullOrEmpty(searchParameters.Query) || searchParameters.WithPictures)
                            getDataTasks.Add(GetData(result.Id, searchParameters.WithPictures));
                        else
                        {
                            results.Add(new AddressBookRecord(this, result.Id, new[]
                            {
                                new AddressBookField(AddressBookFieldDescriptor.ContactName, result.Name),
                                new AddressBookField(AddressBookFieldDescriptor.Phone, searchParameters.TelephoneNumber?.Tel)
                            }));
                        }
                    }

                    // The next page starts after the results already returned. For example,
                    // skipped 0, count 1000 and total 1500 give start 1000; after that page, 2000
                    // ≥ 1500 ends the loop.
                    start = page.SkippedResults + page.ResultCount;
                    if (start >= page.TotalResults)
                        break;
                }
            }

            // The queued fetches run concurrently and are appended after any lightweight records.
            results.AddRange(await Task.WhenAll(getDataTasks).ConfigureAwait(false));
            
            // Nulls from deleted records are dropped. Types that map FirstName match names as
            // person names; others match on all name flags.
            return results.Where(abr => abr != null && abr.MatchesSearchParameters(searchParameters,
                PropertyToDescriptorMap.ContainsValue(AddressBookFieldDescriptor.FirstName)
                    ? NameMatchFlags.PersonName
                    : NameMatchFlags.All));
        }

        private async Task<AddressBookRecord> GetData(string id, bool withPicture)
        {
            try
            {
                var data = await _cockpit.Client.GetAsync(Id, id).ConfigureAwait(false);
                // Drops the "photo" property when pictures aren't wanted, before the JSON is
                // converted.
                if (!withPicture && data.ContainsKey("photo"))
                    data.Remove("photo");

                return GetAddressBookRecordFromJson(data);
            }
            catch (HttpResponseException hrx) when (hrx.StatusCode == HttpStatusCode.NotFound)
            {
                return null; // Record no longer exists
            }
        }

        internal virtual async Task<AddressBookRecord> CreateRecordAsync(AddressBookRecord addressBookRecord)
        {
            var json = GetJsonFromAddressBookRecord(addressBookRecord);

            json = await _cockpit.Client.CreateRecordAsync(Id, json).ConfigureAwait(false);

            return GetAddressBookRecordFromJson(json);
        }

        /// <summary>
        /// Builds on the base mapping, then adds the owner and turns each phone-type property into
        /// the object form the server expects.
        /// </summary>
        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);

            json["owner"] = JObject.FromObject(_cockpit.OwnerOfNewRecords);

            foreach (var propName in DescriptorToPropertyMap.Where(kvp => kvp.Key.FieldType == FieldType.Phone)
                .Select(kvp => kvp.Value))
            {
                // Properties that are missing, not strings or empty are skipped. This includes any
                // already in object form.
                if (!json.TryGetValue(propName, out var value) || value.Type != JTokenType.String ||
                    String.IsNullOrEmpty((string) value))
                    continue;

                json.Remove(propName);
                // The string is replaced by an object with the number in E.164 form, as returned
                // by the host's parser, and the literal country code "XX".
                json.Add(new JProperty(propName,
                    new JObject
                    {
                        new JProperty("number", _cockpit.Host.ParseNumber((string) value).E164),
                        new JProperty("countryCode", "XX")
                    }));
            }

            return json;
        }
    }
}
