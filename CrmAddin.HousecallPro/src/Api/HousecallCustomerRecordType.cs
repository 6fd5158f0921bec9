/*
 * Customer record type for the Housecall Pro add-in. It maps customer JSON to address book fields,
 * including one street, city, state, zip and country field per address, and it searches customers
 * page by page through HousecallApiClient. Record ids carry the customer path plus its address
 * ids, so a lookup by id splits the address ids off before fetching. Search hits are patched to
 * contain the searched phone number before being filtered against the search parameters, and
 * saving requires at least one name or phone field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using System.Collections.Generic;

namespace CrmAddin.HousecallPro.Api
{
	internal class HousecallCustomerRecordType : CrmRecordType
	{
		private readonly HousecallApiClient _api;
		/// <summary>
		/// These extra descriptors are cloned from the built-in street and phone descriptors under
		/// new names, so each Housecall phone number gets its own labeled field.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Street_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
		internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
		internal static readonly AddressBookFieldDescriptor Work = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work");
		internal static readonly AddressBookFieldDescriptor Home = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home");
		internal static readonly AddressBookFieldDescriptor Other = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other");

		internal static string SingularName => "Customer";
		internal static string PluralName => SingularName + "s";
		public override bool SupportsCreatePhoneActivity => false;
		public override bool SupportsCreatePhoneActivityAndShow => true;

		protected override string IdFormat => "customers/{0}";
		/// <summary>
		/// Appends the customer's address ids after an ampersand, comma-separated; a customer with
		/// addresses a1 and a2 gets &lt;base id&gt;&amp;a1,a2. With no addresses the id ends in a
		/// bare ampersand. An empty base id is returned unchanged.
		/// </summary>
		public override string GetAbrIdFromJson(JObject json)
		{
			var id = base.GetAbrIdFromJson(json);
			if (string.IsNullOrEmpty(id))
			{
				return id;
			}
			// Unlike the json result for SEARCH, the get-by-id result does not have an address id under the customer.
			var addressIds = json.SelectTokens("addresses[*].id");
			id += "&" + string.Join(",", addressIds.Select(t => (string)t).ToArray());
			return id;
		}

		public HousecallCustomerRecordType(HousecallProAddin addin) : base(
			addin: addin,
			id: "customers",
			name: SingularName,
			relatedDataRecordTypes: new RelatedDataRecordType[] {
				new HousecallAddressRecordType(addin),
				new HousecallLeadRecordType(addin),
				new HousecallEstimateRecordType(addin),
				new HousecallJobRecordType(addin),
			})
		{
			_api = addin.Client;
		}

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				if (searchParameters.Id.StartsWith("customers/"))
				{
					// Note: Relationship addresses information is missing.
					var res = await _api.GetByIdAsync(searchParameters.Id.Split('&')[0]).ConfigureAwait(false);
					return new[] { GetAddressBookRecordFromJson(res) };
				}
				else
				{
					// An id in any other form yields no customer.
					return Enumerable.Empty<AddressBookRecord>();
				}
			}

			int page = 0;

			// One search term is chosen in priority order: email, then the phone's digits, then
			// all non-empty names joined by spaces, then the places. With no email and phone
			// digits 5551234, the query is 5551234.
			string query = searchParameters.EmailAddress
				.OrDefaultIfNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits)
				.OrDefaultIfNullOrWhiteSpace(string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()))
				.OrDefaultIfNullOrWhiteSpace(string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()));

			if (string.IsNullOrEmpty(query))
			{
				Logger.Warning("Can only search by email, mobile, name, or place.");
				return Enumerable.Empty<AddressBookRecord>();
			}

			var results = new List<AddressBookRecord>();
			// Pages are fetched, starting at page 1, until the matches cover Offset plus Count or
			// the last page is reached. A single page can push the list past that target, because
			// all of its matches are added.
			while (results.Count < searchParameters.Offset + searchParameters.Count)
			{
				// SEARCH is a good opportunity to pass query parameters.
				var res = await _api.GetListAsync(Id, $"q={Uri.EscapeDataString(query)}", ++page, HousecallProSettings.MaxPageSize);

				// Many objects may be returned. Only return the records the framework will want.

				results.AddRange((res.Customers ?? Array.Empty<JObject>())
					// Make sure some tel number field exists that contains the searched number.
					// This is sometimes necessary for the Housecall API when searching by phone number.
					// Sometimes the Housecall Pro API search lists records without the tel fields containing the
					// number searched. This confuses the framework into thinking there should be no matches.
					.Select(j =>
					{
						EnsureTelExists(j, searchParameters.TelephoneNumber?.DialString);
						return GetAddressBookRecordFromJson(j);
					})
					.Where(abr => abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.PersonName)));

				// Final condition may vary. Check API results.
				if (res.TotalPages <= res.Page)
				{
					break;
				}
			}
			return results;
		}

		/// <summary>
		/// Adds the searched number as other_number unless one of the phone entries in
		/// DescriptorToPropertyMap already equals it exactly. A null or empty number leaves the
		/// JSON untouched.
		/// </summary>
		private void EnsureTelExists(JObject json, string tel)
		{
			if (string.IsNullOrEmpty(tel))
			{
				return;
			}
			// Find the HCP json property name for the well known fields.
			foreach (var kvp in DescriptorToPropertyMap.Where(kvp => kvp.Key.WellKnownName == FieldWellKnownName.Phone))
			{
				if (tel.Equals(GetFieldValue(kvp.Key, kvp.Value, json)))
				{
					return;
				}
			}
			// WARNING: This modifies the original json result:
			json.Add(new JProperty("other_number", tel));
		}

		/// <summary>
		/// Maps JSON property names to descriptors. Other appears only in this map, so an
		/// other_number added by EnsureTelExists is read back as the Other field.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["first_name"] = AddressBookFieldDescriptor.FirstName,
			["last_name"] = AddressBookFieldDescriptor.LastName,
			["company"] = AddressBookFieldDescriptor.CompanyName,
			["email"] = AddressBookFieldDescriptor.Email,
			["mobile_number"] = Mobile,
			["work_number"] = Work,
			["home_number"] = Home,
			["other_number"] = Other,
			["notes"] = AddressBookFieldDescriptor.Notes,
		};

		/// <summary>
		/// Maps descriptors to JSON property names; EnsureTelExists scans the phone entries of this
		/// map.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[AddressBookFieldDescriptor.FirstName] = "first_name",
			[AddressBookFieldDescriptor.LastName] = "last_name",
			[AddressBookFieldDescriptor.CompanyName] = "company",
			[AddressBookFieldDescriptor.Email] = "email",
			[Mobile] = "mobile_number",
			[Work] = "work_number",
			[Home] = "home_number",
			[AddressBookFieldDescriptor.Notes] = "notes",
		};

		/// <summary>
		/// Each element selected by addresses[*] yields one field per definition below. The field
		/// id embeds the element's index, as in Address_@(index)_City, and the value comes from the
		/// named property of that element.
		/// </summary>
		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
		{
			new DynamicDescriptorDefinition
			{
				BaseDescriptor = AddressBookFieldDescriptor.Street,
				Selector = "addresses[*]",
				AbfdIdExpression = "Address_@(index)_Street",
				AbfValueExpression = "@(path:{street})",
			},
			new DynamicDescriptorDefinition
			{
				BaseDescriptor = Street_2,
				Selector = "addresses[*]",
				AbfdIdExpression = "Address_@(index)_Street_2",
				AbfValueExpression = "@(path:{street_line_2})",
			},
			new DynamicDescriptorDefinition
			{
				BaseDescriptor = AddressBookFieldDescriptor.City,
				Selector = "addresses[*]",
				AbfdIdExpression = "Address_@(index)_City",
				AbfValueExpression = "@(path:{city})",
			},
			new DynamicDescriptorDefinition
			{
				BaseDescriptor = AddressBookFieldDescriptor.State,
				Selector = "addresses[*]",
				AbfdIdExpression = "Address_@(index)_State",
				AbfValueExpression = "@(path:{state})",
			},
			new DynamicDescriptorDefinition
			{
				BaseDescriptor = AddressBookFieldDescriptor.PostalCode,
				Selector = "addresses[*]",
				AbfdIdExpression = "Address_@(index)_Zip",
				AbfValueExpression = "@(path:{zip})",
			},
			new DynamicDescriptorDefinition
			{
				BaseDescriptor = AddressBookFieldDescriptor.Country,
				Selector = "addresses[*]",
				AbfdIdExpression = "Address_@(index)_Country",
				AbfValueExpression = "@(path:{country})",
			},
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
		{
			AddressBookFieldDescriptor.FirstName,
			AddressBookFieldDescriptor.LastName,
			Mobile,
			Home,
			Work,
		};

		/// <summary>
		/// The check passes when any one of first name, last name, mobile, home or work is
		/// non-empty. Otherwise the message lists all five descriptor names.
		/// </summary>
		public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
		{
			// For Housecall, require at least one of the required fields be set.

			if (!RequiredDescriptors.Any(d => !string.IsNullOrEmpty(abr.GetValue<string>(d))))
			{
				throw new UserFriendlyException($"At least one of the following is required: {string.Join(", ", RequiredDescriptors.Select(d => d.Name))}");
			}
		}
	}
}
