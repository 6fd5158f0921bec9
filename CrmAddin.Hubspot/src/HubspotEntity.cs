/*
 * Reads, creates, deletes and searches one HubSpot CRM v3 object type over HTTP, turning the JSON
 * it returns into address book records. Subclasses supply the object name, the last-modified
 * property and the search filter groups, while Properties maps each JSON property to a record
 * field. A search splits its filter groups into batches and posts every batch at once, following
 * paging cursors. Each page request first waits on a throttle shared by all instances, and the
 * results are then de-duplicated by id and checked again locally. Addin and Properties must be set
 * before any request is made.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Hubspot
{
    abstract class HubspotEntity
    {
        /// <summary>
        /// Static, so every subclass and instance shares one throttle; the lock lets one caller at
        /// a time queue its entry, and the queue holds one expiry time, one second ahead, per
        /// admitted request.
        /// </summary>
        static readonly SemaphoreSlim _searchLock = new SemaphoreSlim(1, 1);
        static readonly ConcurrentQueue<DateTimeOffset> _searchExpiryTimes = new ConcurrentQueue<DateTimeOffset>();

        internal abstract string ObjectName { get; }

        internal abstract string LastModifiedDatePropertyName { get; }

        internal abstract IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search);

        internal static AddressBookFieldDescriptor CreatedAtDescriptor => new AddressBookFieldDescriptor(
            "createdAt", FieldType.DateTime, FieldWellKnownName.None, "createdAt", int.MaxValue);

        /// <summary>
        /// Supplies the HTTP client and settings that every request here reads, so it must be set
        /// first.
        /// </summary>
        internal HubspotAddin Addin { get; set; }

        internal AddressBookRecordType RecordType { get; set; }

        /// <summary>
        /// A null json gives a record with a null id, and props is passed on to each Property even
        /// when it is null.
        /// </summary>
        internal AddressBookRecord GetAddressBookRecord(JObject json)
        {
            var props = json?["properties"];
            return new AddressBookRecord(
                RecordType,
                (string)json?["id"],
                Properties.Select(p => p.GetField(props))
                    .Where(f => f != null)
                    .ToArray());
        }

        internal async Task Delete(string id)
        {
            // A non-success status throws here instead of returning a value.
            var response = await Addin.Client.DeleteAsync("crm/v3/objects/" + ObjectName + "/" + id + "?hapikey=" + Addin.Settings.ApiKey)
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        internal async Task<AddressBookRecord> Insert(AddressBookRecord record)
        {
            // Builds the body as a properties object holding each mapped field plus
            // hubspot_owner_id taken from the settings.
            var content = new JObject(
                new JProperty("properties", new JObject(Properties
                    .SelectMany(p => p.GetJProperties(record.Fields))
                    .Concat(new[] { new JProperty("hubspot_owner_id", Addin.Settings.OwnerId) }))));
            var obj = await Addin.Client.PostJsonForResultAs<JObject>("crm/v3/objects/" + ObjectName + "?hapikey=" + Addin.Settings.ApiKey, content).ConfigureAwait(false);
            return GetAddressBookRecord(obj);
        }

        /// <summary>
        /// Several filter batches can return the same object, so records are keyed by id. The loop
        /// stops once search.Count matches are found, and the count is then reduced so it holds how
        /// many are still wanted. If Count starts at zero, the equality never fires and every match
        /// is kept.
        /// </summary>
        internal async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters search)
        {
            var records = new Dictionary<string, AddressBookRecord>();

            var filterSets = BatchUpFilterGroups(GetSearchFilterGroups(search));
            var objects = await PerformSearchesAsync(filterSets).ConfigureAwait(false);
            foreach (var obj in objects)
            {
                var r = GetAddressBookRecord(obj);
                if (!records.ContainsKey(r.Id) && AbrMatchesSearch(r, search))
                {
                    records.Add(r.Id, r);
                    if (records.Count == search.Count)
                        break;
                }
            }

            search.Count -= records.Count;
            return records.Values;
        }

        /// <summary>
        /// Each caller queues its own expiry and then, while four or more entries remain, waits for
        /// the oldest to lapse and drops it. Example: the first three callers return at once, and
        /// the fourth waits until the first entry's second has passed. The lock is held during the
        /// delay, so later callers wait behind it.
        /// </summary>
        static async Task WaitForSearchSlotAsync()
        {
            await _searchLock.WaitAsync().ConfigureAwait(false);
            try
            {
                _searchExpiryTimes.Enqueue(DateTimeOffset.UtcNow.AddSeconds(1));

                while (_searchExpiryTimes.Count >= 4)
                {
                    _searchExpiryTimes.TryPeek(out var d);
                    var delay = d - DateTimeOffset.UtcNow;
                    if (delay <= TimeSpan.Zero)
                        _searchExpiryTimes.TryDequeue(out _);
                    else
                        await Task.Delay(delay).ConfigureAwait(false);
                }
            }
            finally
            {
                _searchLock.Release();
            }
        }

        /// <summary>
        /// Retries without limit, but only on a 429 whose body mentions the per-second limit; any
        /// other failure propagates to the caller.
        /// </summary>
        async Task<JObject> PostJsonAndRetryOn429Async(string url, object body)
        {
            while (true)
            {
                try
                {
                    return await Addin.Client.PostJsonForResultAs<JObject>(url, body).ConfigureAwait(false);
                }
                catch (HttpResponseException e) when ((int)e.StatusCode == 429 && e.Content.Contains(" secondly "))
                {
                    Logger.Error("Secondly rate limit exceeded. Waiting one second and retrying.");
                    await Task.Delay(1000).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Each batch runs as its own paged series of requests, and all series run concurrently.
        /// The bag gives no order and can hold the same object twice, so callers that need
        /// uniqueness must de-duplicate.
        /// </summary>
        internal async Task<IEnumerable<JObject>> PerformSearchesAsync(IEnumerable<FilterGroup[]> filterGroupsBatches)
        {
            var objects = new ConcurrentBag<JObject>();
            var url = "crm/v3/objects/" + ObjectName + "/search?hapikey=" + Addin.Settings.ApiKey;

            await Task.WhenAll(
                filterGroupsBatches.Select(
                    async batch =>
                    {
                        // One body per batch is reused across pages; only its After cursor changes
                        // between requests.
                        var searchObject = new SearchBody
                        {
                            Properties = Properties.SelectMany(p => p.Names).ToArray(),
                            Limit = 100,
                            FilterGroups = batch
                        };

                        while (true)
                        {
                            // Every page, not just the first, passes through the shared throttle.
                            await WaitForSearchSlotAsync().ConfigureAwait(false);
                            var obj = await PostJsonAndRetryOn429Async(url, searchObject).ConfigureAwait(false);

                            foreach (JObject item in obj["results"])
                            {
                                objects.Add(item);
                            }

                            // A missing cursor means this was the last page for the batch.
                            var after = obj.SelectToken("paging.next.after");

                            if (after == null)
                                break;

                            searchObject.After = (string)after;
                        }
                    })).ConfigureAwait(false);

            return objects;
        }

        /// <summary>
        /// Pages through every archived object of this type, 100 at a time, and filters by archive
        /// time on the client, so the work grows with the whole archive rather than with the date
        /// range.
        /// </summary>
        internal async Task<IEnumerable<JObject>> ListDeletedAsync(DateTimeOffset deletedSince)
        {
            var deleted = new List<JObject>();
            var query = HttpUtility.ParseQueryString("properties=");
            query["hapikey"] = Addin.Settings.ApiKey;
            query["limit"] = "100";
            query["archived"] = "true";

            while (true)
            {
                // The query collection's ToString produces the URL-encoded query string, including
                // the after cursor once it is set.
                var result = JObject.Parse(await Addin.Client.GetStringAsync($"crm/v3/objects/{ObjectName}?{query}").ConfigureAwait(false));

                foreach (JObject item in (JArray)result["results"])
                {
                    // Only records archived at or after deletedSince are returned.
                    if ((DateTimeOffset)item["archivedAt"] >= deletedSince)
                        deleted.Add(item);
                }

                var after = result.SelectToken("paging.next.after");
                if (after == null)
                    break;

                query["after"] = (string)after;
            }

            return deleted;
        }

        internal async Task<IEnumerable<JObject>> ListAsync(DateTimeOffset modifiedSince)
        {
            // Negative Unix times are clamped to 0; for example, DateTimeOffset.MinValue gives 0,
            // which matches every record modified after the epoch. GT is strict, so a record
            // modified at exactly that millisecond is not returned.
            var filter = new FilterGroup(new Filter(LastModifiedDatePropertyName, "GT", Math.Max(0, modifiedSince.ToUnixTimeMilliseconds())));
            return await PerformSearchesAsync(new[] { new[] { filter } }).ConfigureAwait(false);
        }

        /// <summary>
        /// Each criterion is a substring test that ignores case and diacritics. A given email
        /// address needs some record address to contain it, and every search name must appear in
        /// some record name.
        /// </summary>
        static bool AbrMatchesSearch(AddressBookRecord record, SearchParameters search)
        {
            if (record == null)
                return false;
            if (search == null)
                return true;
            if (!string.IsNullOrEmpty(search.Id) && record.Id != search.Id)
                return false;
            if (!record.PhoneNumbersMatchSearchParameters(search))
                return false;
            if (!string.IsNullOrEmpty(search.EmailAddress) && record.EmailAddresses.All(
                email => -1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(email, search.EmailAddress, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace)))
                return false;
            if (search.Names?.Any(
                searchName => record.Names.All(
                    name => -1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(name, searchName, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) == true)
                return false;
            // A field counts as missing the word only if it is a string without it, so any
            // non-string field makes All false and keeps the record.
            if (search.Places?.Any(
                searchPlace => record.Fields.All(
                    f => f.Value is string v && -1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(v, searchPlace, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) == true)
                return false;
            if (search.Others?.Any(
                searchWord => record.Fields.All(
                    f => f.Value is string v && -1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(v, searchWord, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) == true)
                return false;

            return true;
        }

        /// <summary>
        /// Splits groups into arrays of at most three, placing the groups that test for a phone
        /// property after all the others so that no batch mixes the two. Example: four other groups
        /// and two phone groups give [o1,o2,o3], [o4] and [p1,p2]. Except also removes repeated
        /// groups among the others, using FilterGroup's equality.
        /// </summary>
        internal static IEnumerable<FilterGroup[]> BatchUpFilterGroups(IEnumerable<FilterGroup> filterGroups)
        {
            var batches = new List<FilterGroup[]>();

            var batch = new List<FilterGroup>(3);
            var phs = filterGroups.Where(fg => fg.Filters.Any(f => f.Operator == "HAS_PROPERTY" && f.PropertyName == "phone")).ToArray();
            var others = filterGroups.Except(phs).ToArray();

            for (var i = 0; i < others.Length; ++i)
            {
                batch.Add(others[i]);
                if (batch.Count == 3)
                {
                    batches.Add(batch.ToArray());
                    batch.Clear();
                }
            }

            // Flushes the partial batch so it does not carry phone groups into it.
            if (0 < batch.Count)
            {
                batches.Add(batch.ToArray());
                batch.Clear();
            }

            for (var i = 0; i < phs.Length; ++i)
            {
                batch.Add(phs[i]);
                if (batch.Count == 3)
                {
                    batches.Add(batch.ToArray());
                    batch.Clear();
                }
            }

            if (0 < batch.Count)
                batches.Add(batch.ToArray());

            return batches;
        }

        /// <summary>
        /// Unlike Delete, a failed status is logged and null is returned instead of throwing.
        /// </summary>
        internal async Task<AddressBookRecord> Get(string id)
        {
            var query = HttpUtility.ParseQueryString("hapikey=" + Addin.Settings.ApiKey);
            query["properties"] = string.Join(",", Properties.SelectMany(p => p.Names));
            using (var response = await Addin.Client.GetAsync($"crm/v3/objects/{ObjectName}/{id}?{query}").ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    var json = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    if (json != null)
                    {
                        return GetAddressBookRecord(json);
                    }
                }
                else
                {
                    Logger.Error($"Could not get record '{id}': {response.StatusCode} {response.ReasonPhrase}");
                }
            }

            return null;
        }

        /// <summary>
        /// With the default empty set, records have no fields and searches request no properties.
        /// </summary>
        internal IEnumerable<Property> Properties { get; set; } = Enumerable.Empty<Property>();
    }

    /// <summary>
    /// The camel-case strategy maps firstName, lastName and id, and each member needs JsonProperty
    /// because it is internal rather than public.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    class Owner
    {
        [JsonProperty] internal string FirstName { get; set; }
        [JsonProperty] internal string LastName { get; set; }
        [JsonProperty] internal string Id { get; set; }
    }
}
