/*
 * Looks up dental patients and maps their properties to address book fields. A search by Id
 * fetches one record directly. Any other search starts one query task per criterion, and each task
 * writes into a shared concurrent dictionary. The tasks are awaited together, and the dictionary's
 * values are returned. Failures are logged and then rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Opendental.Api;

internal class PatientRecordType : OpendentalRecordType
{
	internal static string SingularName => "Patient";
	internal static string PluralName => SingularName + "s";

	internal override bool SupportDelta => true;

	internal override string CacheEndpoint => "patients/Simple";

	protected override string IdProperty => "PatNum";

	/// <summary>
	/// The same property/descriptor pairs appear in DescriptorToPropertyMap, so adding or renaming
	/// a field means editing both maps.
	/// </summary>
	protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new()
	{
		{ "FName", AddressBookFieldDescriptor.FirstName },
		{ "LName", AddressBookFieldDescriptor.LastName },
		{ "HmPhone", AddressBookFieldDescriptor.Phone },
		{ "WkPhone", WorkPhone },
		{ "WirelessPhone", Mobile },
		{ "Address", AddressBookFieldDescriptor.Address },
		{ "City", AddressBookFieldDescriptor.City },
		{ "State", AddressBookFieldDescriptor.State },
		{ "Zip", AddressBookFieldDescriptor.PostalCode },
		{ "Email", AddressBookFieldDescriptor.Email }
	};

	protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new()
	{
		{ AddressBookFieldDescriptor.FirstName, "FName" },
		{ AddressBookFieldDescriptor.LastName, "LName" },
		{ AddressBookFieldDescriptor.Phone, "HmPhone" },
		{ WorkPhone, "WkPhone" },
		{ Mobile, "WirelessPhone" },
		{ AddressBookFieldDescriptor.Address, "Address" },
		{ AddressBookFieldDescriptor.City, "City" },
		{ AddressBookFieldDescriptor.State, "State" },
		{ AddressBookFieldDescriptor.PostalCode, "Zip" },
		{ AddressBookFieldDescriptor.Email, "Email" }
	};

	protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
	{
		AddressBookFieldDescriptor.FirstName,
		AddressBookFieldDescriptor.LastName
	};

	/// <summary>
	/// Passes the "patients" endpoint and the related commlog, allergy, appointment and historical
	/// appointment record types to the base class.
	/// </summary>
	public PatientRecordType(OpendentalAddin addin) : base(addin, "patients", SingularName, true,
		new OpendentalRelatedCommlogRecordType(addin), new OpendentalRelatedAllergyRecordType(addin),
		new OpendentalRelatedAppointmentsRecordType(addin), new OpendentalRelatedHistAppointmentsRecordType(addin))
	{
	}

	public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(
		IXRIRIX.Common.Core.SearchParameters searchParameters)
	{
		try
		{
			var addin = Addin as OpendentalAddin;
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				// An Id is only handled when it begins with this type's Id plus a slash; Ids
				// belonging to other record types get an empty result instead of a request.
				if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
				{
					return Enumerable.Empty<AddressBookRecord>();
				}

				// Only the second slash-separated segment is sent: an Id like "X/42/7" with Id "X"
				// requests key "42".
				var record = await addin.Client.GetAsync(Id, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
				var addressBookRecord = GetAddressBookRecordFromJson(record);

				return new[] { addressBookRecord };
			}

			var tasks = new List<Task>();
			// Every query task writes into this one dictionary, so it must tolerate concurrent
			// writers.
			var results = new ConcurrentDictionary<string, AddressBookRecord>();

			// The phone digits are appended to the query without URL encoding, unlike the other
			// criteria.
			if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
			{
				tasks.Add(
					GetResults(searchParameters, results, "Phone=" + searchParameters.TelephoneNumber?.SearchDigits));
			}

			if (searchParameters.Names?.WhereIsNotNullOrEmpty().Count() > 0)
			{
				// Exactly two non-empty names form one combined query with Names[0] as first name
				// and Names[1] as last name.
				if (searchParameters.Names?.WhereIsNotNullOrEmpty().Count() == 2)
				{
					tasks.Add(GetResults(searchParameters, results,
						"FName=" + HttpUtility.UrlEncode(searchParameters.Names[0]) + "&LName=" +
						HttpUtility.UrlEncode(searchParameters.Names[1])));
				}
				else
				{
					// Any other count tries each name as both first and last name, so three names
					// start six requests.
					foreach (var name in searchParameters.Names?.WhereIsNotNullOrEmpty())
					{
						tasks.Add(GetResults(searchParameters, results, "FName=" + HttpUtility.UrlEncode(name)));
						tasks.Add(GetResults(searchParameters, results, "LName=" + HttpUtility.UrlEncode(name)));
					}
				}
			}

			if (searchParameters.Places?.WhereIsNotNullOrEmpty().Count() > 0)
			{
				// Each place is tried as address, city and state, so two places start six
				// requests.
				foreach (var name in searchParameters.Places?.WhereIsNotNullOrEmpty())
				{
					tasks.Add(GetResults(searchParameters, results, "Address=" + HttpUtility.UrlEncode(name)));
					tasks.Add(GetResults(searchParameters, results, "City=" + HttpUtility.UrlEncode(name)));
					tasks.Add(GetResults(searchParameters, results, "State=" + HttpUtility.UrlEncode(name)));
				}
			}

			if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
			{
				tasks.Add(GetResults(searchParameters, results,
					"Email=" + HttpUtility.UrlEncode(searchParameters.EmailAddress)));
			}

			// If any query faults, WhenAll throws and the catch below logs and rethrows, so no
			// partial results are returned.
			await Task.WhenAll(tasks).ConfigureAwait(false);

			return results.Values;
		}
		catch (Exception exception)
		{
			Logger.Exception(exception);
			// The bare throw keeps the original stack trace for callers.
			throw;
		}
	}
}
