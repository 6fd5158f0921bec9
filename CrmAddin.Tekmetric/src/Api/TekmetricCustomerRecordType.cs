/*
 * Maps customers from the API to address-book records and back, and searches for them through
 * TekmetricClient. Two maps pair JSON property paths with field descriptors for the base record
 * type, and a dynamic definition turns each phone entry into its own field. Business customers
 * keep the company name in firstName and the person's names in contactFirstName and
 * contactLastName. GetFieldValue and GetJsonFromAddressBookRecord both switch on that layout.
 * SearchAsync either looks up one customer by id or pages through search results, applying its own
 * match filter, Offset and Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Tekmetric.Api
{
	internal class TekmetricCustomerRecordType : CrmRecordType
	{
		#region Constants
		/// <summary>
		/// Second street line: a copy of the Street descriptor under the name "Street 2", mapped to
		/// address.address2.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Street_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
		#endregion

		#region Static Properties
		internal static string SingularName => "Customer";

		internal static string PluralName => SingularName + "s";
		#endregion

		#region Fields+Constructor
		private readonly TekmetricClient _client;

		public TekmetricCustomerRecordType(TekmetricAddin addin) : base(addin, SingularName, SingularName, true, false)
		{
			_client = addin.Client;
		}
		#endregion

		#region Instance Properties
		protected override bool IncludeDynamicFieldsInEmptyRecord => false;

		/// <summary>
		/// JSON paths read into fields. XCOMPANYNAMEX is not a customer property, because
		/// GetFieldValue supplies CompanyName itself. Phones are absent here and come from the
		/// dynamic phone definition.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			{ "address.address1", AddressBookFieldDescriptor.Street },
			{ "address.address2", Street_2 },
			{ "address.city", AddressBookFieldDescriptor.City },
			{ "address.state", AddressBookFieldDescriptor.State },
			{ "address.zip", AddressBookFieldDescriptor.PostalCode },
			{ "firstName", AddressBookFieldDescriptor.FirstName },
			{ "lastName", AddressBookFieldDescriptor.LastName },
			{ "XCOMPANYNAMEX", AddressBookFieldDescriptor.CompanyName },
			{ "email", AddressBookFieldDescriptor.Email },
			{ "notes", AddressBookFieldDescriptor.Notes },
			{ "customerType.name", AddressBookFieldDescriptor.ContactType }
		};

		/// <summary>
		/// Field-to-path map used when writing. Unlike the read map it has Phone and lacks
		/// ContactType. The company, email and phone entries are rewritten afterwards by
		/// GetJsonFromAddressBookRecord.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			{ AddressBookFieldDescriptor.Street, "address.address1" },
			{ Street_2, "address.address2" },
			{ AddressBookFieldDescriptor.City, "address.city" },
			{ AddressBookFieldDescriptor.State, "address.state" },
			{ AddressBookFieldDescriptor.PostalCode, "address.zip" },
			{ AddressBookFieldDescriptor.FirstName, "firstName" },
			{ AddressBookFieldDescriptor.LastName, "lastName" },
			{ AddressBookFieldDescriptor.CompanyName, "XCOMPANYNAMEX" },
			{ AddressBookFieldDescriptor.Email, "email" },
			{ AddressBookFieldDescriptor.Notes, "notes" },
			{ AddressBookFieldDescriptor.Phone, "phone" }
		};

		/// <summary>
		/// Selects each element of the phone array and builds one Phone-based field per element,
		/// named from its type and valued from its number.
		/// </summary>
		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
		{
			new DynamicDescriptorDefinition
			{
				AbfdIdExpression = "@(path:{type})",
				AbfValueExpression = "@(path:{number})",
				BaseDescriptor = AddressBookFieldDescriptor.Phone,
				Selector = "phone[*]"
			}
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
		{
			AddressBookFieldDescriptor.FirstName
		};
		#endregion

		#region Instance Methods
		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			var results = new List<AddressBookRecord>();
			// An id skips searching: there is one direct lookup, with no match filter, Offset or
			// Count applied.
			if (!String.IsNullOrEmpty(searchParameters.Id))
			{
				var json = await _client.GetCustomerAsync(searchParameters.Id).ConfigureAwait(false);
				return json == null ? Enumerable.Empty<AddressBookRecord>()
					: new[] { GetAddressBookRecordFromJson(json) };
			}

			int i = 0, skipped = 0;
			var jsonTelephoneNumber = searchParameters.TelephoneNumber?.SearchDigits?.DigitsOnly();

			// The term falls back from the email to the phone's search digits, and then to the
			// names joined by spaces.
			var searchTerm = (searchParameters.EmailAddress
				.OrDefaultIfNullOrEmpty(jsonTelephoneNumber)
				.OrDefaultIfNullOrEmpty(String.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim())));
			//^ Without a search term the API starts at an arbitrary customer,
			//  so fetch full pages in that case
			int pageSize = String.IsNullOrEmpty(searchTerm) ? 100
				: Math.Min(100, searchParameters.Offset + searchParameters.Count);
			// With a term, a page of Offset plus Count, capped at 100, can cover the wanted window
			// in one request; for example, Offset 10 and Count 5 ask for 15 per page. Pages 0, 1,
			// 2 and so on are then fetched until Count records are collected or a page is marked
			// last. A Count of 0 returns an empty list without any request.
			while (results.Count < searchParameters.Count)
			{
				var resp = await _client.SearchCustomersAsync(searchTerm, pageSize, i++).ConfigureAwait(false);
				foreach (var json in resp.Content)
				{
					var foundContact = GetAddressBookRecordFromJson(json);
					// Offset counts only records that pass this check, so fuzzy non-matches never
					// use up the skip.
					if (!foundContact.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.EmailOrPhoneOnly))
					{
						// a search for a phone number can return a mix of actual matches as well as fuzzy match results
						continue;
					}

					if (skipped < searchParameters.Offset)
					{
						skipped++;
						continue; // this isn't the page we're looking for
					}

					results.Add(foundContact);
					// Leaving the foreach here makes the while condition false, so the search ends
					// with exactly Count records.
					if (results.Count == searchParameters.Count)
						break;
				}

				if (resp.Last)
					break;
			}

			return results;
		}

		public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
		{
			// A missing customerType.code yields null rather than an error, so such a customer is
			// read as a person.
			var isBizContact = ((string)json.SelectToken("customerType.code", errorWhenNoMatch: false)) == "BUSINESS";
			if (!isBizContact)
			{
				if (descriptor == AddressBookFieldDescriptor.CompanyName)
					return null;
				
				return base.GetFieldValue(descriptor, property, json);
			}
			
			// Business customers hold the company in firstName and the person in the contact name
			// fields.
			if (descriptor == AddressBookFieldDescriptor.CompanyName)
				return (string)json["firstName"];
			
			if (descriptor == AddressBookFieldDescriptor.FirstName)
				return (string)json["contactFirstName"];
			
			if (descriptor == AddressBookFieldDescriptor.LastName)
				return (string)json["contactLastName"];
			
			return base.GetFieldValue(descriptor, property, json);
		}

		public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
		{
			// The base mapping runs first, and the steps below overwrite or remove parts of what
			// it produced.
			var json = base.GetJsonFromAddressBookRecord(abr);
			if (!String.IsNullOrEmpty(abr.CompanyName))
			{
				// A company name makes this a business customer, in the layout GetFieldValue
				// reads. The company goes into firstName, lastName is dropped, and the person's
				// names move to the contact fields. The XCOMPANYNAMEX key is removed so it is not
				// sent.
				json["customerTypeId"] = 2;
				json.Remove("XCOMPANYNAMEX");
				json["firstName"] = abr.CompanyName;
				json.Remove("lastName");
				json["contactFirstName"] = abr.FirstName;
				json["contactLastName"] = abr.LastName;
			}
			else
			{
				json["customerTypeId"] = 1;
			}

			// this app doesn't touch secondary emails, so must be handled specially
			if (!String.IsNullOrEmpty(abr.Email))
			{
				json.Remove("email");
				// Whatever the base put under email is replaced with a one-element array holding
				// only the record's address.
				json.Add(new JProperty("email", new JArray(abr.Email)));
			}
			
			// this app doesn't touch secondary phones, so must be handled specially
			if (abr.TelephoneNumbers?.Any() ?? false)
			{
				json.Remove("phone");
				// Phones are replaced with an array of digit strings, one per record number.
				json.Add(new JProperty("phone", new JArray(abr.TelephoneNumbers.Select(tel => tel.DigitsOnly()))));
			}

			return json;
		}
		#endregion
	}
}
