/*
 * Maps one HubSpot object type to address book records: it turns returned JSON objects into
 * records through the property maps, and creates, fetches, lists and searches objects through the
 * add-in's client. For a search, a subclass supplies filter groups, BatchUpFilterGroups packs them
 * into request-sized batches, and PerformSearchesAsync runs every batch at once, paging each one
 * and handing each result to a callback that can end that batch. SearchAsync uses that callback to
 * keep unique, locally re-checked records until search.Count is reached, then lowers search.Count
 * by the number found. ListAsync either pages through all objects or, given a date, searches on
 * the last-modified property.
 */
using CrmAddin.Hubspot.Api.Types;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Hubspot.Api.Entities
{
	internal abstract class HubspotEntity
	{
		/// <summary>
		/// Matches each run of one or more digits; TokenizeTel uses it to split a displayed number
		/// into digit groups.
		/// </summary>
		private static readonly Regex _digits = new Regex(@"\d{1,}", RegexOptions.Compiled);

		internal HubspotAddin Addin { get; }
		internal AddressBookRecordType RecordType { get; }
		internal string ObjectName { get; }
		internal string AssociationName { get; }
		/// <summary>
		/// Used as the column of the "GT" filter in ListAsync(DateTimeOffset), compared against
		/// Unix milliseconds.
		/// </summary>
		internal string LastModifiedDatePropertyName { get; }
		internal IEnumerable<PropertyMap> Properties { get; }
		internal IEnumerable<string> PhoneProps { get; private set; }

		internal HubspotEntity(
			HubspotAddin addin,
			AddressBookRecordType recordType,
			string objectName,
			string associationName,
			string lastModifiedDatePropertyName,
			IEnumerable<PropertyMap> properties)
		{
			Addin = addin;
			RecordType = recordType;
			ObjectName = objectName;
			AssociationName = associationName;
			LastModifiedDatePropertyName = lastModifiedDatePropertyName;
			Properties = properties;

			// A deferred query over Properties, taking the first name of each phone-typed property
			// as the HubSpot column to filter on.
			PhoneProps = Properties
				.Where(p => p.Descriptor.FieldType == FieldType.Phone)
				.Select(p => p.Names[0]);
		}

		/// <summary>
		/// Separators are dropped, so "(020) 7946 0000" gives ["020", "7946", "0000"].
		/// </summary>
		protected static string[] TokenizeTel(string displayTel)
		{
			return _digits.Matches(displayTel)
				.Cast<Match>()
				.Select(m => m.Value)
				.ToArray();
		}

		/// <summary>
		/// Converts the telephone number into multiple filter groups, where each filter group queries
		/// one phone number column. Multiple filter groups are combined with "OR" condition, which is
		/// what we want.
		/// Within a group, every filter requires the column to contain one digit group of the number.
		/// </summary>
		protected IEnumerable<FilterGroup> GetPhoneSearchFilters(PhoneNumber tel, params string[] excludedFields)
		{
			List<FilterGroup> filterGroups = new List<FilterGroup>();
			// DisplayTel is expected to contain at least one digit group, since tokens[0] is read
			// below.
			string[] tokens = TokenizeTel(tel.DisplayTel);

			// Remove leading "+" country code.
			if (tel.International && tokens[0].StartsWith("+"))
			{
				tokens[0] = tokens[0].Substring(1);
			}
			// or area code escape.
			else if (tokens[0] == tel.FormattingArea?.Country?.StdAccess + tel.Area.Code)
			{
				// For example, if StdAccess is "0" and the area code is "20", the token "020"
				// becomes "20", so numbers stored without the trunk prefix still match.
				tokens[0] = tel.Area.Code;
			}

			// Reverse and sort, so that longest numbers appear first
			string[] valuesToCheck = tokens
				.AsEnumerable().Reverse()
				.OrderByDescending(token => token.Length)
				.ToArray();

			// After Reverse, the stable sort keeps equal-length groups in right-to-left order:
			// ["20", "7946", "0000"] becomes ["0000", "7946", "20"]. Excluded fields are compared
			// case-insensitively, and each remaining phone column gets its own group.
			foreach (string prop in PhoneProps.Where(p => !excludedFields.Contains(p, StringComparer.OrdinalIgnoreCase)))
			{
				var group = new FilterGroup(Enumerable.Empty<Filter>());

				// Add (at most) the 6 longest digit groups of the number.
				foreach (string value in valuesToCheck.Take(6))
				{
					// Filters within one group must all match, so every chosen digit group has to
					// appear in the same column.
					group.Add(new Filter(prop, "CONTAINS_TOKEN", $"*{value}*"));
				}

				filterGroups.Add(group);
			}

			// Empty when every phone property is excluded or none exist.
			return filterGroups;
		}

		internal AddressBookRecord GetAddressBookRecord(JObject json)
		{
			// A null json gives null properties and a null id; each PropertyMap decides what to do
			// with missing properties, and fields it returns as null are left out.
			JToken props = json?["properties"];
			var fields = Properties
				.Select(p => p.GetField(props))
				.Where(f => f != null)
				.ToArray();

			return new AddressBookRecord(RecordType, (string)json?["id"], fields);
		}

		internal async Task<AddressBookRecord> Insert(AddressBookRecord record)
		{
			// Every created object is assigned to the owner configured in the add-in settings.
			var propList = new JProperty[]
			{
				new JProperty("hubspot_owner_id", Addin.Settings.OwnerId)
			};

			var props = Properties
				.SelectMany(p => p.GetJProperties(record.Fields))
				.Concat(propList);

			var recordObject = new JObject(props);

			JObject result = await Addin.Client
				.CreateObjectAsync(ObjectName, recordObject)
				.ConfigureAwait(false);

			// The server's response is mapped back, so the returned record carries the id HubSpot
			// assigned.
			return GetAddressBookRecord(result);
		}

		internal async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters search)
		{
			ConcurrentDictionary<string, AddressBookRecord> records = new ConcurrentDictionary<string, AddressBookRecord>();

			FilterGroup[][] filterGroupsBatches = BatchUpFilterGroups(GetSearchFilterGroups(search)).ToArray();

			using (var cts = new CancellationTokenSource())
			{
				try
				{
					// Batches run concurrently and call this callback in parallel, hence the
					// ConcurrentDictionary. Duplicates by id are ignored, and returning true ends
					// paging only for the batch that produced this result.
					await PerformSearchesAsync(filterGroupsBatches, result =>
					{
						var ab = GetAddressBookRecord(result);
						if (!records.ContainsKey(ab.Id) && AbrMatchesSearch(ab, search))
							records.TryAdd(ab.Id, ab);

						return records.Count >= search.Count;
					},
					cts.Token).ConfigureAwait(false);
				}
				catch (HttpResponseException e)
				{
					// An HTTP failure is logged, and whatever was collected before it is still
					// returned.
					Logger.Error(e.Message);
				}
			}

			// Leaves in search.Count how many more results are still wanted.
			search.Count -= records.Count;

			return records.Values;
		}

		/// <summary>
		/// All criteria must hold. Strings are compared with the current culture, ignoring case and
		/// diacritics, and a criterion that is null or empty is skipped.
		/// </summary>
		private static bool AbrMatchesSearch(AddressBookRecord record, SearchParameters search)
		{
			if (record == null) return false;
			if (search == null) return true;

			if (!string.IsNullOrEmpty(search.Id) && record.Id != search.Id)
				return false;

			if (!record.PhoneNumbersMatchSearchParameters(search))
				return false;

			if (!string.IsNullOrEmpty(search.EmailAddress))
			{
				// Rejects the record when none of its email addresses contains the searched text.
				if (record.EmailAddresses.All(email => 
					-1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(email, search.EmailAddress,
						CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) return false;
			}
			// Rejects the record when any searched name appears in none of its names.
			if (search.Names?.Any(searchName => record.Names.All(name =>
				-1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(name, searchName,
					CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) == true) return false;

			if (search.Places?.Any(searchPlace => record.Fields.All(f =>
				f.Value is string place && -1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(place, searchPlace,
					CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) == true) return false;

			if (search.Others?.Any(searchWord => record.Fields.All(f =>
				f.Value is string word && -1 == CultureInfo.CurrentCulture.CompareInfo.IndexOf(word, searchWord,
					CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace))) == true) return false;

			return true;
		}

		/// <summary>
		/// Starts one task per batch at once. Each task posts all mapped property names with pages
		/// of up to 200, then follows the Paging.Next.After cursor until it is empty, the callback
		/// returns true, or the token is cancelled.
		/// </summary>
		internal async Task PerformSearchesAsync(IEnumerable<FilterGroup[]> filterGroupsBatches,
			Func<JObject, bool> stopSearching, CancellationToken cancel = default)
		{
			await Task.WhenAll(filterGroupsBatches.Select(async batch =>
			{
				var searchObject = new SearchBody
				{
					Properties = Properties
						.SelectMany(p => p.Names)
						.ToArray(),
					Limit = 200,
					FilterGroups = batch
				};

				while (!cancel.IsCancellationRequested)
				{
					var searchResults = await Addin.Client
						.SearchObjectsAsync(ObjectName, searchObject, cancel)
						.ConfigureAwait(false);

					foreach (var result in searchResults.Results)
					{
						if (cancel.IsCancellationRequested || stopSearching(result))
							return;
					}

					// The cursor is stored on the same SearchBody, so the next loop requests the
					// following page of the same query.
					searchObject.After = searchResults.Paging?.Next?.After;
					if (string.IsNullOrEmpty(searchObject.After))
					{
						// Yay, no more pages of results - carry on to another search term.
						break;
					}
				}
			})).ConfigureAwait(false);
		}

		/// <summary>
		/// Pages through the object list 100 at a time until no cursor comes back. When
		/// deletedSince is set, only objects archived at or after it are kept, which requires each
		/// object to carry "archivedAt".
		/// </summary>
		internal async Task<IEnumerable<JObject>> ListAsync(bool archivedOnly, DateTimeOffset deletedSince = default)
		{
			var objects = new List<JObject>();
			string particles = null;
			do
			{
				var results = await Addin.Client.ListObjectsAsync(
					ObjectName,
					archivedOnly,
					Properties.SelectMany(p => p.Names),
					100,
					particles)
					.ConfigureAwait(false);

				foreach (var obj in results.Results)
				{
					if (deletedSince == default || (DateTimeOffset)obj["archivedAt"] >= deletedSince)
						objects.Add(obj);
				}

				particles = results.Paging?.Next?.After;
			}
			while (particles != null);

			return objects;
		}

		internal async Task<IEnumerable<JObject>> ListAsync(DateTimeOffset modifiedSince)
		{
			// Return all "live" objects.
			if (default == modifiedSince)
				return await ListAsync(false).ConfigureAwait(false);

			// Dates before 1970 give negative milliseconds, so the value is clamped at 0.
			var filterGroup = new FilterGroup(new Filter(LastModifiedDatePropertyName, "GT", Math.Max(0, modifiedSince.ToUnixTimeMilliseconds())));

			var results = new List<JObject>();
			// The callback never returns true, so every page of every match is collected.
			await PerformSearchesAsync(new[] { new[] { filterGroup } }, res =>
				{
					results.Add(res);
					return false;
				})
				.ConfigureAwait(false);

			return results;
		}

		internal async Task<AddressBookRecord> Get(string id)
		{
			var results = await Addin.Client.GetObjectByIdAsync(ObjectName, id, Properties.SelectMany(p => p.Names))
				.ConfigureAwait(false);

			// Returns null when the client finds no object for the id.
			return results == null ? null : GetAddressBookRecord(results);
		}

		/// <summary>
		/// Greedily packs groups into searches of at most 5 groups and 18 filters. Phone groups,
		/// meaning those with a HAS_PROPERTY filter on "phone", are packed after all others and
		/// never share a search with them. Others with 4 filters each, five of them, give searches
		/// of 4 groups (16 filters) and then 1 group, because the fifth needs 4 but only 2 remain.
		/// </summary>
		internal static IEnumerable<FilterGroup[]> BatchUpFilterGroups(IEnumerable<FilterGroup> filterGroups)
		{
			List<FilterGroup[]> searches = new List<FilterGroup[]>();
			List<FilterGroup> oneSearch = new List<FilterGroup>(5);
			int filtersAvailable = 18;

			void AddSearch()
			{
				searches.Add(oneSearch.ToArray());
				oneSearch.Clear();
				filtersAvailable = 18;
			}

			// Find search groups that search for phone numbers.
			var phoneFilters = filterGroups
				.Where(fg => fg.Filters.Any(f => f.Operator == "HAS_PROPERTY" && f.PropertyName == "phone"))
				.ToArray();
			// All other search groups.
			var others = filterGroups.Except(phoneFilters).ToArray();

			// Phone numbers take a lot of time, so we want to do them in their own search.
			for (int i = 0; i < others.Length; i++)
			{
				if (filtersAvailable < others[i].Count)
					AddSearch();

				filtersAvailable -= others[i].Count;
				oneSearch.Add(others[i]);

				// At most 5 filter groups per search.
				if (oneSearch.Count == 5)
					AddSearch();
			}
			// Flushes the last partial search so phone groups start with a fresh request and a
			// full 18-filter allowance.
			if (0 < oneSearch.Count)
				AddSearch();

			// Break these into searches of (at most) 18 filters.
			for (int i = 0; i < phoneFilters.Length; i++)
			{
				if (filtersAvailable < phoneFilters[i].Count)
					AddSearch();

				filtersAvailable -= phoneFilters[i].Count;
				oneSearch.Add(phoneFilters[i]);

				// At most 5 filter groups per search.
				if (oneSearch.Count == 5)
					AddSearch();
			}
			if (0 < oneSearch.Count)
				AddSearch();

			return searches;
		}

		/// <summary>
		/// Subclasses build the filter groups for their object type, which SearchAsync then batches
		/// and runs.
		/// </summary>
		internal abstract IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search);
	}
}
