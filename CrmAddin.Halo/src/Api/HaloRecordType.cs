/*
 * Shared logic for Halo record types: it pages through a resource's list endpoint, turns each JSON
 * item into an address book record and can refetch each record by id to get its full data.
 * Subclasses supply the name of the JSON array and the field maps. Listing and searching both fill
 * a BlockingCollection, so concurrent refetch tasks can add records from their continuations. Each
 * method waits for every task before it reads the collection. A search picks one term from the
 * parameters and requests pages until the collection's bound is reached or a short page arrives.
 * Picture fields given as data URIs are decoded into images.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Configuration;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;

namespace CrmAddin.Halo.Api
{
	internal abstract class HaloRecordType : CrmRecordType
	{
		protected abstract string ListResponseDataProperty { get; }

		protected virtual NameMatchFlags NameMatchFlags => NameMatchFlags.StartsWith | NameMatchFlags.Contains;

		/// <summary>
		/// When true, list items are treated as partial, and with the GetAllData setting each one
		/// is refetched by id. When false, search filters list items locally against the
		/// parameters.
		/// </summary>
		protected virtual bool SearchReturnsLimitedData { get; } = true;

		public HaloRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate)
		{

		}

		internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
		{
			var addin = (HaloAddin)Addin;
			JObject response = await addin.Client.GetList(Id, null, pageNumber, pageSize).ConfigureAwait(false);
			// A missing data array becomes an empty list, not a null reference.
			var items = (JArray)response[ListResponseDataProperty] ?? new JArray();
			using (var results = new BlockingCollection<AddressBookRecord>())
			{
				var getDataTasks = new List<Task>();
				foreach (var item in items.Cast<JObject>())
				{
					var abr = GetAddressBookRecordFromJson(item);
					if (SearchReturnsLimitedData && addin.Settings.GetAllData)
					{
						// Null search parameters make the refetch add every record without
						// filtering. Tasks add records as they finish, so the order can differ
						// from the response order.
						getDataTasks.Add(GetExtraDataAndAddAsync(abr, results, null));
					}
					else
					{
						results.Add(abr);
					}
				}

				await Task.WhenAll(getDataTasks).ConfigureAwait(false);
				return results.ToArray();
			}
		}

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			try
			{
				var addin = (HaloAddin)Addin;
				if (!string.IsNullOrEmpty(searchParameters.Id))
				{
					// An id that belongs to another record type returns nothing and sends no
					// request, for example "Site/5" on a type whose Id is "Client".
					if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
					{
						return Enumerable.Empty<AddressBookRecord>();
					}
					var record = await GetAsync(searchParameters.Id).ConfigureAwait(false);
					return new[] { record };
				}
				// Only the first non-empty source is used, in this order: email, phone digits,
				// names, places, others. When all are empty the term stays empty.
				var term = "";
				if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
				{
					term = searchParameters.EmailAddress;
				}
				else if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
				{
					// Puts a % before, between and after the digits; for example, digits "123"
					// become "%1%2%3%".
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

				var pageNo = 0;
				// Each page asks for offset plus count items; for example, offset 10 and count 5
				// ask for 15 per page.
				var pageSize = searchParameters.Count + searchParameters.Offset;
				var extraDataTasks = new List<Task>();
				// Bounded at offset plus count. The loop stops once that many records are held,
				// and TryAdd drops records beyond the bound.
				using (var results = new BlockingCollection<AddressBookRecord>(searchParameters.Offset + searchParameters.Count))
				{
					// Page numbers start at 1. The loop also ends after a page shorter than the
					// page size, which is taken as the last page.
					while (results.Count < results.BoundedCapacity)
					{
						var response = await addin.Client.GetList(Id, term, ++pageNo, pageSize).ConfigureAwait(false);
						foreach (JObject result in (JArray)response[ListResponseDataProperty])
						{
							var abr = GetAddressBookRecordFromJson(result);
							if (SearchReturnsLimitedData)
							{
								if (addin.Settings.GetAllData)
								{
									extraDataTasks.Add(GetExtraDataAndAddAsync(abr, results, searchParameters));
								}
								else
								{
									results.Add(abr);
								}
							}
							else
							{
								if (abr.MatchesSearchParameters(searchParameters, NameMatchFlags))
								{
									results.TryAdd(abr);
								}
							}
						}
						if (((JArray)response[ListResponseDataProperty]).Count < pageSize)
						{
							break;
						}
					}
					// Refetch tasks add to the collection asynchronously, so all of them must
					// finish before the skip and take read it.
					await Task.WhenAll(extraDataTasks).ConfigureAwait(false);
					// Records before the offset are discarded, which leaves at most Count records.
					return results.Skip(searchParameters.Offset).Take(searchParameters.Count).Select(abr => abr).ToArray();
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				return Enumerable.Empty<AddressBookRecord>();
			}
		}

		protected virtual async Task GetExtraDataAndAddAsync(AddressBookRecord abr, BlockingCollection<AddressBookRecord> records, SearchParameters searchParams)
		{
			var result = await GetAsync(abr.Id).ConfigureAwait(false);
			// Null parameters, as passed by ListAsync, accept every refetched record. Otherwise
			// the full record must match the search.
			if (searchParams == null || result.MatchesSearchParameters(searchParams, NameMatchFlags))
			{
				records.TryAdd(result);
			}
		}

		internal async Task<AddressBookRecord> GetAsync(string resourceSlashId)
		{
			var addin = (HaloAddin)Addin;
			var publicDataJson = await addin.Client.GetSingle(resourceSlashId).ConfigureAwait(false);
			return GetAddressBookRecordFromJson(publicDataJson);
		}

		protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
		{
			if (descriptor.FieldType == FieldType.Picture)
			{
				var base64 = value as string;
				// Only data URIs are decoded, and the base64 text starts after the first comma,
				// for example after "data:image/png;base64,". Other values pass through unchanged.
				if (base64 != null && base64.StartsWith("data:image/", StringComparison.Ordinal))
				{
					var base64toDecode = base64.Substring(base64.IndexOf(',') + 1);
					value = GetImageFromBase64(base64toDecode);
				}
			}
			return base.GetAddressBookField(descriptor, value);
		}

		/// <summary>
		/// Returns null when the text is not valid base64, so the picture field gets null instead
		/// of the exception propagating.
		/// </summary>
		private RawImage GetImageFromBase64(string base64)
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
