/*
 * Reads records of one type from the Halo client and turns each JSON object into an address book
 * record. SearchAsync picks a single search term from the parameters, pages through list results
 * until it has Offset plus Count records or the server runs short, then returns the requested
 * slice. When list results carry limited data and the GetAllData setting is on, each listed record
 * is fetched again by id on a concurrent task, and those tasks write into the same collection as
 * the main loop. Image fields are converted from data URIs or absolute URLs before the base class
 * builds the field.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Halo.Api.RecordTypes
{
	internal abstract class HaloRecordType : CrmRecordType
	{
		protected HaloRecordType(ICrmAddin addin, string id, string name, bool canCreate, params RelatedDataRecordType[] relatedTypes)
			: base(addin, id, name, canCreate, false, relatedTypes)
		{
		}

		/// <summary>
		/// Name of the JSON array that holds the records in a list response, such as "clients".
		/// </summary>
		protected abstract string ListResponseDataProperty { get; }

		protected virtual AddressBookRecordExtensions.NameMatchFlags NameMatchFlags => AddressBookRecordExtensions.NameMatchFlags.All;

		/// <summary>
		/// When true, list results are treated as partial, so matching and full data wait for a
		/// per-record fetch; when false, records are matched locally straight from the list page.
		/// </summary>
		protected virtual bool SearchReturnsLimitedData => true;

		/// <summary>
		/// Fetches one page with no search term and returns every record on it, unfiltered.
		/// </summary>
		internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
		{
			var halo = Addin as HaloAddinBase;
			var json = await halo.Client.GetList(Id, null, pageNumber, pageSize, null, false).ConfigureAwait(false);
			// A missing array yields an empty result instead of an exception.
			var rawRecords = (JArray)json[ListResponseDataProperty] ?? new JArray();
			using var results = new BlockingCollection<AddressBookRecord>();
			var tasks = new List<Task>();
			foreach (JObject item in rawRecords.Cast<JObject>())
			{
				var record = GetAddressBookRecordFromJson(item);
				// Each re-fetch runs concurrently, so with GetAllData on the returned order
				// follows completion order, not page order.
				if (SearchReturnsLimitedData && halo.Settings.GetAllData) tasks.Add(GetExtraDataAndAddAsync(record, results, null));
				else results.Add(record);
			}
			await Task.WhenAll(tasks).ConfigureAwait(false);
			return results.ToArray();
		}

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			try
			{
				var halo = Addin as HaloAddinBase;
				// A search by id bypasses the term search and returns just that one record.
				if (!string.IsNullOrEmpty(searchParameters.Id))
				{
					// The id must start with this type's id and a slash; for example,
					// "Supplier/42" matches the Supplier type, and "Site/42" returns nothing.
					if (!searchParameters.Id.StartsWith(Id + '/', StringComparison.Ordinal)) return Enumerable.Empty<AddressBookRecord>();
					var record = await GetAsync(searchParameters.Id).ConfigureAwait(false);
					return new[] { record };
				}
				string term = "";
				// Only one criterion becomes the term, in priority order: email, phone digits,
				// names, places, other terms. An empty term is sent if none is set.
				if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
				{
					term = searchParameters.EmailAddress;
				}
				else if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
				{
					// Puts % before, between and after the digits, so digits 0123 give the term
					// %0%1%2%3%.
					term = "%" + string.Join("%", searchParameters.TelephoneNumber.SearchDigits.Select(ch => ch)) + "%";
				}
				else if (searchParameters.Names.Any(n => !string.IsNullOrWhiteSpace(n)))
				{
					term = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
				}
				else if (searchParameters.Places.Any(p => !string.IsNullOrWhiteSpace(p)))
				{
					term = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
				}
				else if (searchParameters.Others.Any(o => !string.IsNullOrWhiteSpace(o)))
				{
					term = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
				}
				int pageNo = 0;
				// Each page is large enough to hold the whole window; with Offset 10 and Count 5,
				// pages hold 15 and the collection is bounded to 15.
				int pageSize = searchParameters.Count + searchParameters.Offset;
				var extraDataTasks = new List<Task>();
				using var results = new BlockingCollection<AddressBookRecord>(searchParameters.Offset + searchParameters.Count);
				// The loop sees only records already added. Records still being re-fetched are
				// counted only once their tasks finish.
				while (results.Count < results.BoundedCapacity)
				{
					// Pages are numbered from 1, because pageNo is incremented before its first
					// use.
					var jobj = await halo.Client.GetList(Id, term, ++pageNo, pageSize, null, false).ConfigureAwait(false);
					foreach (JObject item in (JArray)jobj[ListResponseDataProperty])
					{
						var record = GetAddressBookRecordFromJson(item);
						if (SearchReturnsLimitedData)
						{
							// With GetAllData off, limited records are added without matching.
							if (halo.Settings.GetAllData) extraDataTasks.Add(GetExtraDataAndAddAsync(record, results, searchParameters));
							else results.Add(record);
						}
						else if (record.MatchesSearchParameters(searchParameters, NameMatchFlags)) results.TryAdd(record);
					}
					// A page shorter than the page size ends paging.
					if (((JArray)jobj[ListResponseDataProperty]).Count < pageSize) break;
				}
				// All re-fetch tasks must finish before the slice is taken. A failure in any of
				// them reaches the catch below.
				await Task.WhenAll(extraDataTasks).ConfigureAwait(false);
				// Drops the first Offset records and keeps Count; of 15 gathered records with
				// Offset 10, the last 5 are returned.
				return results.Skip(searchParameters.Offset).Take(searchParameters.Count).Select(abr => abr).ToArray();
			}
			catch (Exception ex)
			{
				// Any failure, from the server or from parsing, is logged and turned into an empty
				// result.
				Logger.Exception(ex);
				return Enumerable.Empty<AddressBookRecord>();
			}
		}

		/// <summary>
		/// Replaces a partial record with the full one from GetAsync. The record is filtered only
		/// when search parameters are given, which ListAsync does not pass.
		/// </summary>
		protected virtual async Task GetExtraDataAndAddAsync(AddressBookRecord abr, BlockingCollection<AddressBookRecord> records, SearchParameters searchParams)
		{
			var fullData = await GetAsync(abr.Id).ConfigureAwait(false);
			// TryAdd drops the record when a bounded collection is already full.
			if (searchParams is null || fullData.MatchesSearchParameters(searchParams, NameMatchFlags)) records.TryAdd(fullData);
		}

		/// <summary>
		/// The id is a path of the form type/number, such as "Site/7", passed as it is to the
		/// single-record call.
		/// </summary>
		internal async Task<AddressBookRecord> GetAsync(string resourceSlashId)
		{
			var jobj = await (Addin as HaloAddinBase).Client.GetSingle(resourceSlashId).ConfigureAwait(false);
			return GetAddressBookRecordFromJson(jobj);
		}

		/// <summary>
		/// Only image fields are changed; every other descriptor passes its value to the base class
		/// untouched.
		/// </summary>
		protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
		{
			if (descriptor.FieldType == FieldType.Image && value is string str)
			{
				// Decodes what follows the first comma. For "data:image/png;base64,XYZ", that is
				// XYZ.
				if (str.StartsWith("data:image/", StringComparison.Ordinal)) value = GetImageFromBase64(str.Substring(str.IndexOf(',') + 1));
				else if (Uri.IsWellFormedUriString(str, UriKind.Absolute)) value = (Addin as HaloAddinBase).Client.GetPictureAsync(str);
				else
				{
					// Values that are neither a data URI nor an absolute URL give no picture and a
					// warning showing their first 30 characters.
					Logger.Warning($"Don't know how to turn string into picture: {str.Left(30)}..");
					value = null;
				}
			}
			else if (descriptor.FieldType == FieldType.Image)
			{
				Logger.Warning($"Don't know how to turn {value.GetType().Name} into picture: {value}");
				value = null;
			}
			return base.GetAddressBookField(descriptor, value);
		}

		/// <summary>
		/// Returns null and logs the error when the text is not valid base64, so a bad logo does
		/// not break the whole record.
		/// </summary>
		private static RawImage GetImageFromBase64(string base64)
		{
			try
			{
				return new RawImage(Convert.FromBase64String(base64));
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				return null;
			}
		}
	}
}
