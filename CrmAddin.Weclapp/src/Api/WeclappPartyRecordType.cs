/*
 * Maps weclapp party records (persons and organizations) between their JSON form and address book
 * records, and runs searches and incremental cache syncs against the weclapp client. A search
 * first picks at most one kind of filter (phone digits, name, then place). It sends one paged
 * request per matching property and merges the hits by record id in a concurrent dictionary.
 * Caching pages through records changed after the timestamp stored per type id in the settings. It
 * queues add or change operations, holding back each one that has a picture until its thumbnail
 * download finishes. Records whose first or last name starts with "ANONYMOUS_" are skipped in both
 * paths.
 */
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

using SearchParameters = IXRIRIX.Common.Core.SearchParameters;

namespace CrmAddin.Weclapp.Api
{
	internal class WeclappPartyRecordType : CrmRecordType
	{
		/// <summary>
		/// Used only in the warning text logged when an anonymous record is skipped.
		/// </summary>
		internal static readonly string SingularName = WeclappConfig.ValuePartyContactLabelSingular;
		internal static readonly string PluralName = WeclappConfig.ValuePartyContactLabelPlural;
		internal static readonly AddressBookFieldDescriptor Fixed_Phone_2 = new AddressBookFieldDescriptor("Fixed Phone 2", FieldType.Phone, FieldWellKnownName.Phone, "Fixed Phone 2", 2);
		internal static readonly AddressBookFieldDescriptor Mobile_Phone = new AddressBookFieldDescriptor("MobilePhone", FieldType.Phone, FieldWellKnownName.Mobile, "MobilePhone", 1);
		internal static readonly AddressBookFieldDescriptor Street_2 = new AddressBookFieldDescriptor("Street2", FieldType.Text, FieldWellKnownName.Street, "Street2", 2);
		internal static readonly AddressBookFieldDescriptor Person_Company = new AddressBookFieldDescriptor("PartyType", FieldType.Text, FieldWellKnownName.ContactType, "PartyType", 1);
		internal static readonly AddressBookFieldDescriptor Mobile_Phone_2 = new AddressBookFieldDescriptor("Mobile Phone 2", FieldType.Phone, FieldWellKnownName.Mobile, "Mobile Phone 2", 2);
		internal static readonly AddressBookFieldDescriptor Home_Phone = new AddressBookFieldDescriptor("Home Phone", FieldType.Phone, FieldWellKnownName.Phone, "Home Phone", 3);

		/// <summary>
		/// Descriptors with these well-known names are the fields targeted by a name search and
		/// checked for the "ANONYMOUS_" prefix.
		/// </summary>
		private static readonly FieldWellKnownName[] NameFwkns = new[] { FieldWellKnownName.FirstName, FieldWellKnownName.LastName };
		private static readonly FieldWellKnownName[] AddressFwkns = new[] { FieldWellKnownName.City, FieldWellKnownName.Country, FieldWellKnownName.PostalCode, FieldWellKnownName.State, FieldWellKnownName.Street, FieldWellKnownName.Street };

		/// <summary>
		/// Splits a record id of the form made by ConstructId, e.g. "PERSON|party/id/123" gives
		/// ("PERSON", "party", "123"). Without a '|', or with it at index 0, the first element is
		/// null and the whole string is split on '/'. A null id gives three nulls.
		/// </summary>
		internal static (string type, string entityType, string entityId) DeconstructId(string id)
		{
			var slashIndex = id?.IndexOf('|') ?? -1;
			var entityType = slashIndex > 0 ? id.Substring(0, slashIndex) : null;
			var idParts = id?.Substring(slashIndex + 1)?.Split('/');
			return (entityType, idParts?.FirstOrDefault(), idParts?.LastOrDefault());
		}

		/// <summary>
		/// Gives null rather than a partial id when the JSON carried no id.
		/// </summary>
		internal static string ConstructId(string partyType, string entityType, string entityId)
		{
			return entityId != null ? $"{partyType}|{entityType}/id/{entityId}" : null;
		}

		#region CrmRecordType overrides

		protected override bool IncludeDynamicFieldsInEmptyRecord => false;

		/// <summary>
		/// EnsureRequiredFieldsAreSet only throws when all of these are empty, so either a last
		/// name or a company name is enough.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors => new[] { AddressBookFieldDescriptor.LastName, AddressBookFieldDescriptor.CompanyName };

		/// <summary>
		/// With the default type id this yields "party/id/{0}".
		/// </summary>
		protected override string IdFormat => Id + "/id/{0}";

		#endregion CrmRecordType overrides

		protected WeclappAddin Weclapp { get; }

		/// <summary>
		/// Several queries add party-only properties and phone filters only when Id is exactly
		/// "party", so an instance created with another id leaves them out.
		/// </summary>
		internal WeclappPartyRecordType(WeclappAddin addin, string id = "party", string name = "Party", bool canCreate = true) : base(addin, id, name, canCreate)
		{
			Weclapp = addin;
		}

		/// <summary>
		/// Keys are JSON paths; the address keys select only the primary address. BuildBaseQuery
		/// strips the bracketed filter to request e.g. "addresses.street1", and
		/// GetConcurrentFilters derives phone, name and place filter names from these keys and
		/// their descriptors.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			["addresses[?(@.primeAddress==true)].street1"] = AddressBookFieldDescriptor.Street,
			["addresses[?(@.primeAddress==true)].street2"] = Street_2,
			["addresses[?(@.primeAddress==true)].city"] = AddressBookFieldDescriptor.City,
			["addresses[?(@.primeAddress==true)].state"] = AddressBookFieldDescriptor.State,
			["addresses[?(@.primeAddress==true)].zipcode"] = AddressBookFieldDescriptor.PostalCode,
			["addresses[?(@.primeAddress==true)].countryCode"] = AddressBookFieldDescriptor.Country,
			["company"] = AddressBookFieldDescriptor.CompanyName,
			["description"] = AddressBookFieldDescriptor.Notes,
			["email"] = AddressBookFieldDescriptor.Email,
			["fax"] = AddressBookFieldDescriptor.Fax,
			["firstName"] = AddressBookFieldDescriptor.FirstName,
			["lastName"] = AddressBookFieldDescriptor.LastName,
			["personCompany"] = Person_Company,
			["mobilePhone1"] = Mobile_Phone,
			["phone"] = AddressBookFieldDescriptor.Phone,
			["title"] = AddressBookFieldDescriptor.Title,
			["website"] = AddressBookFieldDescriptor.Website,
			["leadStatus"] = AddressBookFieldDescriptor.ContactType,
			["fixPhone2"] = Fixed_Phone_2,
			["mobilePhone2"] = Mobile_Phone_2,
			["phoneHome"] = Home_Phone,
		};

		/// <summary>
		/// Unlike the read map, this has no entry for the address paths, Title, ContactType or
		/// Person_Company; personCompany is set directly in GetJsonFromAddressBookRecord.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
		{
			[AddressBookFieldDescriptor.CompanyName] = "company",
			[AddressBookFieldDescriptor.Notes] = "description",
			[AddressBookFieldDescriptor.Email] = "email",
			[AddressBookFieldDescriptor.Fax] = "fax",
			[AddressBookFieldDescriptor.FirstName] = "firstName",
			[AddressBookFieldDescriptor.LastName] = "lastName",
			[Mobile_Phone] = "mobilePhone1",
			[AddressBookFieldDescriptor.Phone] = "phone",
			[AddressBookFieldDescriptor.Website] = "website",
			[Fixed_Phone_2] = "fixPhone2",
			[Mobile_Phone_2] = "mobilePhone2",
			[Home_Phone] = "phoneHome",
		};

		/// <summary>
		/// The selector takes phoneNumber from every address, not just the primary one, so each
		/// address phone becomes its own phone field.
		/// </summary>
		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
		{
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Address_@(index)_Phone",
				AbfValueExpression = "@(token)",
				BaseDescriptor = AddressBookFieldDescriptor.Phone,
				Selector = "addresses[*].phoneNumber",
			},
		};

		/// <summary>
		/// The Where keeps every non-required field and each required field holding a non-empty
		/// string or non-null value. Except then leaves the required descriptors that are absent or
		/// empty. If LastName is filled but CompanyName is empty, one name remains, fewer than the
		/// two required, so nothing is thrown.
		/// </summary>
		public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
		{
			var missingRequiredFieldNames = RequiredDescriptors.Except(abr.Fields
				.Where(f => !RequiredDescriptors.Contains(f.Descriptor) || (f.Value is string s ? !string.IsNullOrEmpty(s) : f.Value != null))
				.Select(f => f.Descriptor)).Select(d => d.Name);
			if (missingRequiredFieldNames.Count() == RequiredDescriptors.Length)
			{
				throw new ArgumentException($"At least one of the following fields requires a value: {string.Join(", ", missingRequiredFieldNames)}");
			}
		}

		/// <summary>
		/// This rewrites Notes on the caller's record itself, not on a copy, before the base
		/// conversion runs.
		/// </summary>
		public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
		{
			abr.Notes = abr.Notes?.Replace(Environment.NewLine, "<br/>");
			var jo = base.GetJsonFromAddressBookRecord(abr);
			// A record with neither first nor last name is sent as an organization. Otherwise it
			// is a person, and the company name moves from "company" to "personCompany".
			if (string.IsNullOrEmpty(abr.FirstName + abr.LastName))
			{
				jo["partyType"] = "ORGANIZATION";
			}
			else
			{
				jo["partyType"] = "PERSON";
				jo.Remove("company");
				jo["personCompany"] = abr.CompanyName;
			}

			return jo;
		}

		/// <summary>
		/// Non-empty notes are passed through the HTML-to-text helper, the reverse of the
		/// "&lt;br/&gt;" conversion done when writing JSON; plainText is passed on whatever the
		/// helper returns.
		/// </summary>
		protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
		{
			if (descriptor == AddressBookFieldDescriptor.Notes && value is string s && !string.IsNullOrEmpty(s))
			{
				Common.HtmlHelper.TryGetTextFromHtml(s, out var plainText);
				return base.GetAddressBookField(descriptor, plainText);
			}

			return base.GetAddressBookField(descriptor, value);
		}

		public override string GetAbrIdFromJson(JObject json)
		{
			// Prefixes the party type, e.g. partyType "PERSON" and id "123" give
			// "PERSON|party/id/123".
			return WeclappPartyRecordType.ConstructId((string)json["partyType"], Id, (string)json["id"]);
		}

		public override JProperty GetJsonIdFromAbrId(AddressBookRecord abr)
		{
			var jp = base.GetJsonIdFromAbrId(abr);
			// Only the trailing numeric part of the record id goes into the JSON id; an empty part
			// becomes null.
			jp.Value = DeconstructId(abr.Id).entityId.NullIfEmpty();
			return jp;
		}

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				// The party type prefix up to '|' is dropped; a direct id lookup only succeeds for
				// ids of this type's "party/..." form, any other id returns an empty result without a request.
				var path = searchParameters.Id.Substring(searchParameters.Id.IndexOf('|') + 1);
				if (path.StartsWith(Id + "/"))
				{
					var json = await Weclapp.Client.GetOrDefaultAsync(path).ConfigureAwait(false);
					if (json != null)
					{
						return new[] { GetAddressBookRecordFromJson(json) };
					}
				}
				return Enumerable.Empty<AddressBookRecord>();
			}
			var (additionalFilterFields, additionalFilterValue) = GetConcurrentFilters(searchParameters);
			var baseQuery = BuildBaseQuery(searchParameters);
			// With concurrent filter requests each page is 100; otherwise only as many as needed,
			// e.g. offset 10 and count 20 ask for 30 per page, capped at 100.
			var pageSize = additionalFilterFields?.Any() == true ? 100 : Math.Min(100, searchParameters.Offset + searchParameters.Count);
			baseQuery["pageSize"] = pageSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
			var results = new ConcurrentDictionary<string, AddressBookRecord>();
			// The callback may run on several requests at once, hence the concurrent dictionary,
			// which also drops a record found by more than one filter. Returning false stops
			// reading the rest of the current page once count plus offset records are held.
			await DoConcurrentSearchesAsync(pageSize, baseQuery, additionalFilterFields, additionalFilterValue, party =>
			{
				var ar = GetAddressBookRecordFromJson(party);
				if (!string.IsNullOrEmpty(ar.GetValues<string>(NameFwkns).FirstOrDefault(n => n.StartsWith("ANONYMOUS_"))))
				{
					Logger.Warning($"Ignoring search result {ar.Id} with name {ar.ContactName}, {ar.CompanyName}. I think it is not a real {SingularName}.");
				}
				else if (ar.MatchesSearchParameters(searchParameters))
				{
					results.TryAdd(ar.Id, ar);
				}
				return results.Count < searchParameters.Count + searchParameters.Offset;
			}).ConfigureAwait(false);
			// Returns everything collected, sorted by id; no offset is applied here.
			return results.Values.OrderBy(abr => abr.Id);
		}

		/// <summary>
		/// Called with null by CacheAsync, which then gets only the property list.
		/// </summary>
		private NameValueCollection BuildBaseQuery(SearchParameters searchParameters)
		{
			var qs = System.Web.HttpUtility.ParseQueryString("");
			// The request asks for timestamps, id and every mapped property with its JSON path
			// filter removed.
			qs["properties"] = "id,lastModifiedDate,createdDate," + string.Join(",", PropertyToDescriptorMap.Keys.Select(k => RemoveBetweenSquareBrackets(k))) + (Id == "party" ? ",addresses.phoneNumber,addresses.primeAddress,partyType" : "");
			if (searchParameters != null)
			{
				if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
				{
					qs["email-ilike"] = $"%{searchParameters.EmailAddress}%";
				}

				// All free-text terms are joined into one substring filter on the notes property
				// ("description").
				var notes = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
				if (!string.IsNullOrEmpty(notes) && DescriptorToPropertyMap.TryGetValue(AddressBookFieldDescriptor.Notes, out var notesText))
				{
					qs[$"{notesText}-ilike"] = $"%{notes}%";
				}
			}
			return qs;
		}

		/// <summary>
		/// E.g. "addresses[?(@.primeAddress==true)].city" becomes "addresses.city". An unclosed '['
		/// cuts the string there.
		/// </summary>
		private static string RemoveBetweenSquareBrackets(string s)
		{
			var i = s.IndexOf('[');
			if (i == -1)
			{
				return s;
			}
			var j = s.IndexOf("]");
			if (j == -1)
			{
				return s.Substring(0, i);
			}
			return s.Substring(0, i) + s.Substring(j + 1);
		}

		/// <summary>
		/// Only one kind of filter is used, in order of priority: phone digits, then the longest
		/// name, then the longest place.
		/// </summary>
		private (string[] additionalFilterFields, string additionalFilterValue) GetConcurrentFilters(SearchParameters searchParameters)
		{
			var searchName = searchParameters.Names.SelectNonEmptyAndTrim().OrderByDescending(name => name.Length).FirstOrDefault();
			var searchPlace = searchParameters.Places.SelectNonEmptyAndTrim().OrderByDescending(place => place.Length).FirstOrDefault();
			string[] additionalFilterFields = null;
			string additionalFilterValue = null;
			if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
			{
				// Puts a wildcard before and after each digit, e.g. digits "123" give "%1%2%3%",
				// so separators between the digits still match.
				additionalFilterValue = $"{string.Join("", searchParameters.TelephoneNumber.SearchDigits.Select(c => $"%{c}"))}%";
				additionalFilterFields = PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Phone).Select(kvp => $"{kvp.Key}-like")
					.Concat(Id == "party" ? new[] { "addresses.phoneNumber-like" } : Enumerable.Empty<string>()).ToArray();
			}
			else if (!string.IsNullOrEmpty(searchName))
			{
				additionalFilterValue = $"%{searchName}%";
				// Picks the firstName and lastName keys and uses case-insensitive matching.
				additionalFilterFields = PropertyToDescriptorMap.Where(kvp => NameFwkns.Contains(kvp.Value.WellKnownName)).Select(kvp => $"{kvp.Key}-ilike").ToArray();
			}
			else if (!string.IsNullOrEmpty(searchPlace))
			{
				additionalFilterValue = $"%{searchPlace}%";
				// Address filters use the last path segment on "addresses.", e.g.
				// "addresses.city-ilike", so any address matches, not only the primary one.
				additionalFilterFields = PropertyToDescriptorMap.Where(kvp => AddressFwkns.Contains(kvp.Value.WellKnownName)).Select(kvp => $"addresses.{kvp.Key.Substring(kvp.Key.LastIndexOf('.') + 1)}-ilike").ToArray();
			}

			return (additionalFilterFields, additionalFilterValue);
		}

		/// <summary>
		/// Each filter property gets its own request, so a record matches if any one property
		/// matches the value. Without filters a single request with the base query runs.
		/// </summary>
		private async Task DoConcurrentSearchesAsync(int pageSize, NameValueCollection baseQuery, IEnumerable<string> additionalFilterFields, string additionalFilterValue, Func<JObject, bool> resultCallback)
		{
			List<Task> tasks = new List<Task>();
			if (additionalFilterFields?.Any() == true)
			{
				foreach (var field in additionalFilterFields)
				{
					// Clones the base query by reparsing it, so each task sets its own filter
					// without adding it to the shared collection.
					var query = System.Web.HttpUtility.ParseQueryString(baseQuery.ToString());
					query[field] = additionalFilterValue;
					tasks.Add(DoSearchAsync(pageSize, query, resultCallback));
				}
			}
			else
			{
				tasks.Add(DoSearchAsync(pageSize, baseQuery, resultCallback));
			}

			await Task.WhenAll(tasks).ConfigureAwait(false);
		}

		/// <summary>
		/// Pages start at 1 and continue while a page comes back full; a shorter page, including an
		/// empty one, ends the loop.
		/// </summary>
		private async Task DoSearchAsync(int pageSize, NameValueCollection query, Func<JObject, bool> resultCallback)
		{
			int page = 0;
			JObject[] results;
			do
			{
				query["page"] = (++page).ToString(System.Globalization.CultureInfo.InvariantCulture);
				results = await Weclapp.Client.SearchAsync(Id, query.ToString()).ConfigureAwait(false);
				foreach (var r in results)
				{
					if (!resultCallback(r))
					{
						break;
					}
				}
			}
			while (results.Length >= pageSize);
		}

		internal async Task CacheAsync(BlockingCollection<CursorOperation> operations, CancellationToken cancel = default)
		{
			// Records changed after the stored timestamp are fetched in ascending lastModifiedDate
			// order; the first run for a type id starts from 0.
			var lastModifiedTimestamp = Weclapp.Settings.LastModifiedTimestamp.GetOrAdd(Id, 0L);
			long newestModified = 0L;
			var q = BuildBaseQuery(null);
			q["lastModifiedDate-gt"] = lastModifiedTimestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);
			q["sort"] = "lastModifiedDate";
			q["pageSize"] = 100.ToString(System.Globalization.CultureInfo.InvariantCulture);
			var pictureTasks = new List<Task>();
			var page = 0;
			// Stops on cancellation or after the first page holding fewer than 100 records.
			while (!cancel.IsCancellationRequested)
			{
				q["page"] = (++page).ToString(System.Globalization.CultureInfo.InvariantCulture);
				var results = await Weclapp.Client.SearchAsync(Id, q.ToString()).ConfigureAwait(false);
				foreach (var item in results)
				{
					if (cancel.IsCancellationRequested)
					{
						break;
					}
					try
					{
						// The newest timestamp is taken before the anonymous check, so skipped
						// records still advance the sync point.
						var timestamp = (long)item["lastModifiedDate"];
						if (timestamp > newestModified)
						{
							newestModified = timestamp;
						}
						var abr = GetAddressBookRecordFromJson(item);
						var anonymousName = abr.GetValues<string>(NameFwkns).FirstOrDefault(n => n.StartsWith("ANONYMOUS_"));
						if (!string.IsNullOrEmpty(anonymousName))
						{
							Logger.Warning($"Ignoring cache record {abr.Id} with name {anonymousName}. I think it is not a real {SingularName}.");
							continue;
						}
						// A record created after the last sync is Added, otherwise Changed. With a
						// stored timestamp of 1000, createdDate 1500 gives Added and createdDate
						// 500 gives Changed.
						var op = new CursorOperation((long)item["createdDate"] > lastModifiedTimestamp ? CursorOperationType.Added : CursorOperationType.Changed, abr);

						var picture = abr.Fields.FirstOrDefault(f => f.Descriptor == AddressBookFieldDescriptor.Picture);
						if (picture?.Value != null)
						{
							// The field temporarily holds the pending download task, which
							// AwaitPictureThenAddOp replaces with the image (null when the download
							// failed) before queuing the operation.
							picture.Value = Weclapp.Client.GetUserImageThumbnailAsync((string)item[IdProperty], cancel);
							// Operations with pictures are queued when their download ends, so
							// they can reach the collection after later records without pictures.
							pictureTasks.Add(AwaitPictureThenAddOp(picture, operations, op, cancel));
						}
						else
						{
							operations.Add(op, cancel);
						}
					}
					catch (Exception ex)
					{
						Logger.Error($"Failed to cache {Id}: {ex}");
					}
				}
				if (results.Length < 100)
				{
					break;
				}
			}
			// The stored timestamp changes only when at least one record was read, so an empty
			// sync keeps the old value.
			if (newestModified != 0L)
			{
				Weclapp.Settings.LastModifiedTimestamp[Id] = newestModified;
			}

			// The method completes only after every delayed operation has been queued.
			await Task.WhenAll(pictureTasks).ConfigureAwait(false);
		}

		/// <summary>
		/// Expects the field to hold the task set in CacheAsync. The operation is added only after
		/// the image replaces the task, so consumers never see the task itself.
		/// </summary>
		private static async Task AwaitPictureThenAddOp(AddressBookField picture, BlockingCollection<CursorOperation> ops, CursorOperation op, CancellationToken cancel)
		{
			picture.Value = await ((Task<RawImage>)picture.Value).ConfigureAwait(false);
			ops.Add(op, cancel);
		}
	}
}
