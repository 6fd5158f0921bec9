/*
 * Maps contact records from the Survey Booker API to address book records, and searches them by
 * id, email, phone or name. SearchAsync sends a single query through the add-in's shared client.
 * Each JSON result is turned into a record through the base class's conversion, which calls back
 * into GetFieldValue and GetAddressBookField here. Record ids have the form "type/id", and search
 * results add the search text and mode after "|".
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.SurveyBooker.Api
{
    class SurveyBookerContactRecordType : CrmRecordType
	{
		#region Private members

		/// <summary>
		/// Taken from the add-in when the object is built, so every search uses the add-in's
		/// client.
		/// </summary>
		private readonly SurveyBookerApiClient _client;

		#endregion

		#region Internal members

		internal static string SingularName
		{
			get { return "Contact"; }
		}

		internal static string PluralName
		{
			// Gives "Contacts".
			get { return SingularName + "s"; }
		}

		#endregion

		#region Property overrides

		/// <summary>
		/// Builds the record id as "type/id", for example "customCompany/42"; a null or empty
		/// object gives null.
		/// </summary>
		public override string GetAbrIdFromJson(JObject json)
		{
			if (json == null || !json.HasValues) return null;

			return string.Format("{0}/{1}", (string)json["type"], (long)json["id"]);
		}

		/// <summary>
		/// The keys are not JSON fields: GetFieldValue uses the descriptor to split the single
		/// "name" value into a contact or company name by "type".
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				{ "name-if-type-isnt-company",  AddressBookFieldDescriptor.ContactName },
				{ "name-if-type-is-company",    AddressBookFieldDescriptor.CompanyName },
				{ "type",                       AddressBookFieldDescriptor.ContactType },
				{ "phone",                      AddressBookFieldDescriptor.Phone }
			};

		/// <summary>
		/// Lists the same descriptors as RequiredDescriptors, so each required field has a JSON
		/// property name.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
			new Dictionary<AddressBookFieldDescriptor, string>
			{
				{ AddressBookFieldDescriptor.FirstName, "firstName" },
				{ AddressBookFieldDescriptor.LastName,  "lastName" },
				{ AddressBookFieldDescriptor.Phone,     "phone" }
			};
		
		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
			new List<DynamicDescriptorDefinition>();

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
			new []
			{
				AddressBookFieldDescriptor.FirstName,
				AddressBookFieldDescriptor.LastName,
				AddressBookFieldDescriptor.Phone
			};

		#endregion

		#region Constructors

		public SurveyBookerContactRecordType(SurveyBookerAddin addin) :
			base(addin, "SurveyBookerContactRecordType", SingularName, true, false, new []
			{
				new RelatedDataRecordType(addin, "associated_jobs", "Job", RelatedDataKind.Child),
			}, false)
		{
			_client = addin.Client;
		}

		#endregion

		#region Public methods

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
		{
			// An id lookup makes no remote call: the record is built from the id alone and only
			// its contact type is filled in, from the text around "/".
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				return new[] { new AddressBookRecord(Addin.RecordTypes.First(), searchParameters.Id,
					GetAddressBookField(AddressBookFieldDescriptor.ContactType, searchParameters.Id.SplitLeft("/"))) };
			}

			string search = "";
			string searchBy = "";
			// Email takes priority over phone, and phone over names; only the first one present is
			// searched.
			if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
			{
				searchBy = "email";
				search = searchParameters.EmailAddress;
			}
			else if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
			{
				searchBy = "phone";
				// Only the last eight digits are sent, so numbers with different prefixes can
				// match.
				search = searchParameters.TelephoneNumber.SearchDigits.SafeRight(8);
			}
			else
			{
				search = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
				searchBy = "name";
			}

			// An empty or missing name list also ends up here.
			if (string.IsNullOrEmpty(search))
			{
				throw new NotSupportedException("Survey Booker can only be searched by telephone number, name, or email.");
			}

			var result = await _client.SearchAsync(search, searchBy).ConfigureAwait(false);

			// Offset and Count are applied after filtering, so paging counts only the kept
			// records; records with no contact type are dropped.
			return result
				.Select(j => GetAddressBookRecordFromJson(j).AssignId(GetAbrIdFromJson(j) + "|" + search + "|" + searchBy))
				.Where(r => r.MatchesSearchParameters(searchParameters) && !string.IsNullOrEmpty(r.ContactType))
				.Skip(searchParameters.Offset)
				.Take(searchParameters.Count);
		}

		protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
		{
			if (descriptor == AddressBookFieldDescriptor.ContactType)
			{
				if (value is string valueAsString && !string.IsNullOrEmpty(valueAsString))
				{
					// "customCompany" becomes "Company"; other values are title-cased with the
					// current culture, e.g. "person" becomes "Person".
					string typeTitleCased = valueAsString == "customCompany"
						? "Company"
						: CultureInfo.CurrentCulture.TextInfo.ToTitleCase(valueAsString);

					return new AddressBookField(descriptor, typeTitleCased);
				}
			}
			
			// Non-string or empty type values, and all other descriptors, go to the base handling.
			return base.GetAddressBookField(descriptor, value);
		}

		public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
		{
			if (descriptor == AddressBookFieldDescriptor.ContactName)
			{
				// The one "name" value becomes the contact name only when "type" is not
				// "customCompany"; otherwise CompanyName returns it.
				return ((string)json["type"]) != "customCompany"
					? (string)json["name"]
					: null;
			}

			if (descriptor == AddressBookFieldDescriptor.CompanyName)
			{
				return ((string)json["type"]) == "customCompany"
					? (string)json["name"]
					: null;
			}

			return base.GetFieldValue(descriptor, property, json);
		}

		#endregion
	}
}
