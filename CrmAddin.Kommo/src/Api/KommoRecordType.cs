/*
 * Shares search and field mapping among the Kommo record types, each of which supplies its own
 * field maps and name-matching mode. A search either fetches one record by its prefixed id, or
 * sends one free-text query and walks the result pages, keeping only records that pass the local
 * match check.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Kommo.Api
{
	internal abstract class KommoRecordType : CrmRecordType
	{
		protected readonly KommoAddin _kommo;

		/// <summary>
		/// Each entry under values becomes its own descriptor, with an id built from the entry's
		/// position and its enum_code and a value read from its value property.
		/// </summary>
		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new()
		{
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Phone_@(index)_(@(path:{enum_code}))",
				AbfValueExpression = "@(path:{value})",
				BaseDescriptor = AddressBookFieldDescriptor.Phone,
				Selector = "custom_fields_values[?(@.field_code=='PHONE')].values[*]",
			},
			new DynamicDescriptorDefinition()
			{
				AbfdIdExpression = "Email_@(index)_(@(path:{enum_code}))",
				AbfValueExpression = "@(path:{value})",
				BaseDescriptor = AddressBookFieldDescriptor.Email,
				Selector = "custom_fields_values[?(@.field_code=='EMAIL')].values[*]",
			},
		};
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = [];

		internal KommoRecordType(KommoAddin kommo, string resource, string singularName)
			: base(kommo, resource, singularName, false, false, null, false)
		{
			_kommo = kommo;
		}

		protected override string IdFormat => Id + ":{0}";

		protected abstract AddressBookRecordExtensions.NameMatchFlags NameMatchFlag { get; }

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			var client = _kommo.Client;
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				// Ids look like "contacts:123". Any other id yields no results and sends no
				// request. Here the text after Id.Length + 1 characters is "123", which gives a
				// request to v4/contacts/123.
				if (searchParameters.Id.StartsWith(this.Id + ":"))
				{
					var resultById = await client.GetAsync(Id, searchParameters.Id.Substring((Id.Length + 1))).ConfigureAwait(false);
					var recordById = GetAddressBookRecordFromJson(resultById);
					return new[] { recordById };
				}
				else
				{
					return Enumerable.Empty<AddressBookRecord>();
				}
			}

			// Only the first non-empty source becomes the server query, in the order email, phone
			// digits, names, places, others; the remaining parameters are left to
			// MatchesSearchParameters.
			var query = searchParameters.EmailAddress.OrDefaultIfNullOrEmpty(
				searchParameters.TelephoneNumber?.SearchDigits).OrDefaultIfNullOrEmpty(
				string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim())).OrDefaultIfNullOrEmpty(
				string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim())).OrDefaultIfNullOrEmpty(
				string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim()));
			var result = await client.QueryAsync(Id, query).ConfigureAwait(false);

			if (result is null)
				return Enumerable.Empty<AddressBookRecord>();

			var records = new List<AddressBookRecord>();
			// The server query is broader than the match check, so pages are read until Offset +
			// Count records match or no next link remains. With Offset 10 and Count 5 it stops
			// after 15 matches, and the offset records are included in that count.
			while (records.Count < (searchParameters.Offset + searchParameters.Count))
			{
				var newRecords = result.SelectToken($"_embedded.{Id}", false)?.Cast<JObject>();
				foreach (var j in newRecords ?? Enumerable.Empty<JObject>())
				{
					var record = GetAddressBookRecordFromJson(j);
					if (record.MatchesSearchParameters(searchParameters, NameMatchFlag))
					{
						records.Add(record);
						if (records.Count >= (searchParameters.Offset + searchParameters.Count))
							return records;
					}
				}

				var href = (string)result.SelectToken("_links.next.href", false);
				if (string.IsNullOrEmpty(href))
					break;

				result = await client.GetNextPageAsync(href).ConfigureAwait(false);
			}

			return records;
		}
	}
}
