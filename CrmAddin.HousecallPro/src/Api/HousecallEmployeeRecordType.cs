/*
 * Maps employee JSON to address-book fields both ways, with the generic phone field stored as
 * mobile_number, and answers searches by listing employees from the service. SearchAsync rejects
 * ids of other record types, then requests pages from page 1 with no query. Each record is
 * converted and filtered locally by person-name matching. Paging stops at the service's last page,
 * once enough matches are gathered, or at the first match of an id search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.HousecallPro.Api
{
	/// <summary>
	/// Employees are hidden from address book and search and have no related records.
	/// </summary>
	internal class HousecallEmployeeRecordType : CrmRecordType
	{
		private readonly HousecallApiClient _api;

		internal static string SingularName => "Employee";
		internal static string PluralName => SingularName + "s";
		public override bool SupportsCreatePhoneActivity => false;
		public override bool SupportsCreatePhoneActivityAndShow => false;

		protected override string IdFormat => "employees/{0}";

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["first_name"] = AddressBookFieldDescriptor.FirstName,
			["last_name"] = AddressBookFieldDescriptor.LastName,
			["email"] = AddressBookFieldDescriptor.Email,
			["mobile_number"] = AddressBookFieldDescriptor.Phone,
		};

		/// <summary>
		/// Phone is tied to mobile_number both ways, so an edited phone value is written back as
		/// the employee's mobile number.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[AddressBookFieldDescriptor.FirstName] = "first_name",
			[AddressBookFieldDescriptor.LastName] = "last_name",
			[AddressBookFieldDescriptor.Email] = "email",
			[AddressBookFieldDescriptor.Phone] = "mobile_number",
		};

		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();

		public HousecallEmployeeRecordType(HousecallProAddin addin) : base(
			addin: addin,
			id: "employees",
			name: SingularName,
			relatedDataRecordTypes: null)
		{
			_api = addin.Client;
		}

		/// <summary>
		/// The service is never asked by id or query; every page is listed and filtered locally.
		/// </summary>
		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			bool searchById = !string.IsNullOrEmpty(searchParameters.Id);
			// An id without the "employees/" prefix belongs to another record type, so no request
			// is made for it.
			if (searchById && !searchParameters.Id.StartsWith("employees/"))
			{
				return Enumerable.Empty<AddressBookRecord>();
			}

			int page = 0;

			var results = new List<AddressBookRecord>();
			// With Offset 5 and Count 10, pages are fetched until at least 15 filtered matches
			// exist. A full page can overshoot that, and all matches are returned.
			while (results.Count < searchParameters.Offset + searchParameters.Count)
			{
				// The page counter is incremented before the call, so the first request asks for
				// page 1 with up to 100 records.
				var res = await _api.GetListAsync(Id, "", ++page, HousecallProSettings.MaxPageSize);

				// Many objects may be returned. Only return the records the framework will want.

				results.AddRange((res.Employees ?? Array.Empty<JObject>())
					.Select(j => GetAddressBookRecordFromJson(j))
					.Where(abr => abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.PersonName)));

				// Final condition may vary. Check API results.
				if (res.TotalPages <= res.Page || (searchById && results.Count > 0))
				{
					// For an id search, the loop ends on the first page that produced any match
					// instead of paging on.
					break;
				}
			}
			return results;
		}
	}
}
