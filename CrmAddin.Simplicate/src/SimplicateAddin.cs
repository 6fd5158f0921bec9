/*
 * Connects the host's CRM add-in contract to a remote CRM's REST API. Load must run first: it
 * reads and upgrades the settings, builds an authenticated HTTP client that it tests against the
 * API, and then creates the record types enabled in the settings. Search, actions, saving and
 * related data all go through that shared client and those record types. Record ids are JSON
 * strings that are turned back into id objects to find the remote type, id and browser URL.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CrmAddin.Simplicate.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Simplicate
{
	[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class SimplicateAddin
		: CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
	{
		private const string AddinDescription = "Simplicate";
		/// <summary>
		/// Shared by every instance of the add-in and filled lazily, so each image key loads its
		/// resources once per process.
		/// </summary>
		private static readonly ConcurrentDictionary<string, IXRIRIX.Common.Graphics.ImageSet> _cachedImages = new ConcurrentDictionary<string, IXRIRIX.Common.Graphics.ImageSet>();

		/// <summary>
		/// Plural names of the three top-level record types that the add-in can turn into record
		/// types.
		/// </summary>
		internal static string[] SupportedRecordTypeNames { get; } = {
			SimplicateOrganizationRecordType.PluralName,
			SimplicatePersonRecordType.PluralName,
			SimplicateEmployeeRecordType.PluralName
		};

		/// <summary>
		/// GetOrAdd may run the factory more than once under concurrent calls, but only one result
		/// is stored. For example, key "Addin" looks up the resource AddinDescription + "Addin". If
		/// that lookup returns null or no images, the generic image is used instead.
		/// </summary>
		internal static IXRIRIX.Common.Graphics.ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key => {
			var imageSet = IXRIRIX.Common.Graphics.ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
			if (imageSet?.Images?.Any() != true)
			{
				// Not found, fallback to generic image
				imageSet = IXRIRIX.Common.Graphics.ImageSet.FromResourcesOfCallingAssembly("SimplicateAddin");
			}

			return imageSet;
		});

		public override string Description => AddinDescription;
		internal SimplicateApiClient Client { get; private set; }
		internal SimplicateSettings Settings { get; private set; }

		public SimplicateAddin(string id) : base(id) { }

		public override ICrmConfiguration CreateConfiguration() => new SimplicateConfig(this);

		/// <summary>
		/// The order matters: the client needs Url, ApiKey and ApiSecret from the loaded settings,
		/// and the record types receive this add-in, which gives them access to the client. If the
		/// connection test throws, RecordTypes stays unset.
		/// </summary>
		public override async Task Load(IXRIRIX.Common.Storage.IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			await InitializeClientAsync().ConfigureAwait(false);
			InitializeRecordTypes();
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Without storage the settings start from defaults and are never read from storage.
			if (storage == null)
				Settings = new SimplicateSettings();
			else
				Settings = await SimplicateSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			// Only the version number is raised and saved here; settings already at version 1 or
			// higher are left unchanged.
			if (Settings.Version < 1)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = 1;
				await Settings.Save().ConfigureAwait(false);
			}
		}


		private async Task InitializeClientAsync()
		{
			var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			// AddSuffix adds a trailing slash to the configured URL when it lacks one, so
			// "api/v2/" is added as a path segment. Because the base address ends in a slash,
			// relative request paths resolve beneath it.
			httpClient.BaseAddress = new Uri($"{Settings.Url.AddSuffix("/", StringComparison.OrdinalIgnoreCase)}api/v2/");
			// Both credentials travel as default headers on every request made by this client.
			httpClient.DefaultRequestHeaders.Add("Authentication-Key", Settings.ApiKey);
			httpClient.DefaultRequestHeaders.Add("Authentication-Secret", Settings.ApiSecret);
			// Sets the Accept-Language header from the current UI culture.
			httpClient.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentUICulture.IetfLanguageTag));
			Client = new SimplicateApiClient(httpClient, Settings.IncludeInactive);

			// Connection Test
			await Client.ListRecordsAsync("crm", "relationtype").ConfigureAwait(false);
		}


		/// <summary>
		/// The four related types are created once and shared. Organizations get all four; persons
		/// get project and sale, because contact and invoice are filtered out; employees get
		/// project and sale. Enabled names that match no known type become null and are dropped.
		/// </summary>
		private void InitializeRecordTypes()
		{
			var relatedRecordTypes = new SimplicateRelatedRecordType[]
			{
				new SimplicateProjectRecordType(this),
				new SimplicateContactRecordType(this),
				new SimplicateInvoiceRecordType(this),
				new SimplicateSaleRecordType(this)
			};

			RecordTypes = Settings.EnabledRecordTypeNames.Select(etn =>
			{
				if (etn.Equals(SimplicateOrganizationRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return (SimplicateRecordType) new SimplicateOrganizationRecordType(this, relatedRecordTypes);

				if (etn.Equals(SimplicatePersonRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return new SimplicatePersonRecordType(this, relatedRecordTypes.Where(rrt => rrt.Id != "contact" && rrt.Id != "invoice").ToArray());

				if (etn.Equals(SimplicateEmployeeRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return new SimplicateEmployeeRecordType(this, relatedRecordTypes.Where(rrt => rrt.Id == "project" || rrt.Id == "sale").ToArray());

				return null;

			}).Where(rt => rt != null).ToArray();
		}

		public override Task Unload() => Task.CompletedTask;

		/// <summary>
		/// A null parameter object returns an empty array rather than throwing.
		/// </summary>
		public async Task<AddressBookRecord[]> Search(IXRIRIX.Common.Core.SearchParameters searchParameters)
		{
			if (searchParameters == null)
				return Array.Empty<AddressBookRecord>();

			// Always load employees first & store person ids
			var results = new List<AddressBookRecord>();
			// Stays empty when employees are not enabled, so no person is excluded in that case.
			var excludePersonIds = new HashSet<string>();
			if (Settings.EnabledRecordTypeNames.Contains(SimplicateEmployeeRecordType.PluralName))
			{
				var employeeType = FindAddressBookRecordTypeById("employee") as SimplicateEmployeeRecordType;
				results.AddRange(await employeeType.SearchAsync(searchParameters, excludePersonIds).ConfigureAwait(false));
				// Each employee result id is read back as an id object, and its person id is
				// collected so that the other types' searches can exclude that person.
				excludePersonIds = new HashSet<string>(results.Select(abr => JsonConvert.DeserializeObject<SimplicateId>(abr.Id).EmployeePersonId));
			}

			// Load the rest in parallel
			var searchTasksResult = await Task.WhenAll(RecordTypes
				.Select(rt => (SimplicateRecordType) rt)
				.Where(rt => !(rt is SimplicateEmployeeRecordType) /* Employees already loaded */)
				.Select(rt => rt.SearchAsync(searchParameters, excludePersonIds))
			).ConfigureAwait(false);

			// Only the non-employee results are ordered by id and paged; employee results stay in
			// front without paging. For example, Offset 10 and Count 5 keep the 11th to 15th of
			// the merged other results, after all the employees.
			results.AddRange(searchTasksResult
				.SelectMany(rec => rec)
				.OrderBy(abr => abr.Id)
				.Skip(searchParameters.Offset)
				.Take(searchParameters.Count));

			// Each picture field that holds a non-empty URL string is replaced in place by the
			// fetched image, and all fetches run in parallel.
			if (searchParameters.WithPictures)
				await Task.WhenAll(results.SelectMany(abr => abr
					.GetFields(FieldWellKnownName.Picture)
					.Where(f => f.Value is string urlStr && !string.IsNullOrEmpty(urlStr))
					.Select(async f => f.Value = await Client.GetImageAsync(f.Value as string).ConfigureAwait(false))
				));

			return results.ToArray();
		}

		public AddinAction[] GetActions(AddinRecord record)
		{
			var results = new List<AddinAction>();

			// Records that match neither case get an empty array.
			switch (record)
			{
				case AddressBookRecord abi when abi.Type is CrmRecordType type:
				{
					if (type.SupportsShowRecord)
						results.Add(new AddinAction(record, nameof(ShowRecord), default(AddinActionKind), GetPopUrl(record)) { DisplayText = $"Show {type.Name}", ImageSet = GetImage(type.Name) });

					if (type.SupportsCreatePhoneActivity)
						results.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction) { DisplayText = "Create Timeline Message", ImageSet = GetImage("Addin") });

					break;
				}

				case RelatedDataRecord rdRecord when rdRecord.Type is SimplicateRelatedRecordType rType:
				{
					// A related record uses its own icon rather than an image looked up by type
					// name.
					results.Add(new AddinAction(rdRecord, nameof(ShowRecord), default(AddinActionKind), GetPopUrl(rdRecord)) { DisplayText = $"Show {rType.Name}", ImageSet = rdRecord.Icon });
					
					break;
				}
			}

			return results.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// Only ShowRecord is handled. A null action, or any other action name, reaches the
			// NotSupportedException.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record);

			throw new NotSupportedException();
		}

		private static Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null)
				throw new ArgumentNullException(nameof(addinRecord));

			var url = GetPopUrl(addinRecord);
			if (url == null)
				throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

			IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Returns null when the id is missing or is not valid JSON for an id object, so callers
		/// can test for null instead of catching.
		/// </summary>
		private static string GetPopUrl(AddinRecord addinRecord)
		{
			if (addinRecord?.Id == null)
				return null;

			try
			{
				return JsonConvert.DeserializeObject<SimplicateId>(addinRecord.Id).Url;
			}
			catch
			{
				return null;
			}
		}

		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			var activity = call as CallActivityObject;
			// Only phone calls on address book records are accepted.
			if (activity is null || !(addinAction?.Record is AddressBookRecord record))
				throw new NotSupportedException();

			if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
				return CreatePhoneActivity(record, activity);

			throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
		{
			// Exactly one link property is set, chosen by the id's type; any other type leaves all
			// three null.
			var id = JsonConvert.DeserializeObject<SimplicateId>(record.Id);
			var message = new TimelineMessage
			{	
				LinkedTo = new LinkedTo
				{
					EmployeeId = id.Type == "employee" ? id.Id : null,
					PersonId = id.Type == "person" ? id.Id : null,
					OrganizationId = id.Type == "organization" ? id.Id : null
				},
				Content = call.Description,
				DisplayDate = call.Start
			};

			var record2 = await Client.CreateRecordAsync("timeline", "message", JObject.FromObject(message)).ConfigureAwait(false);
			// Wraps the id returned by the server in a timeline message record.
			return new TimelineMessageRecord(this, (string) record2["id"]);
		}

		/// <summary>
		/// Builds a blank record for the given type id by parsing an empty JSON object.
		/// </summary>
		public AddressBookRecord CreateEmptyRecord(string typeId) => (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());

		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
				throw new ArgumentNullException(nameof(addressBookRecord));

			// Only new records, with an empty Id, can be saved; editing existing records is
			// refused.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
				throw new NotSupportedException();

			var recType = addressBookRecord.Type as SimplicateRecordType;
			recType.EnsureRequiredFieldsAreSet(addressBookRecord);

			// Company: create new or bind to existing
			if (recType is SimplicatePersonRecordType && !string.IsNullOrEmpty(addressBookRecord.CompanyName))
			{
				// Search for organization
				var orgs = await Client.ListRecordsAsync("crm", "organization", selectFields: SimplicateRecordType.IdOnly, filters: new[]{
					new KeyValuePair<string, string>("q[name]", addressBookRecord.CompanyName)
				}).ConfigureAwait(false);

				// After this line CompanyName holds an organization id rather than a name: either
				// the first organization found by name, or the id of a new organization created
				// when the search finds none.
				addressBookRecord.CompanyName = orgs?.Data?.Length > 0 ? (string) orgs.Data[0]["id"] : (string) (await Client.CreateRecordAsync("crm", "organization", new JObject(new JProperty("name", addressBookRecord.CompanyName))).ConfigureAwait(false))["id"];
			}

			// Convert AbRecord to Json & store in simplicate
			var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
			var created = await Client.CreateRecordAsync(recType.Module, recType.Id, json).ConfigureAwait(false);

			// The record is read back using the type's field list, so the returned record reflects
			// what the server stored rather than what was sent.
			json = await Client.GetRecordAsync(recType.Module, recType.Id, (string) created["id"], recType.Fields).ConfigureAwait(false);
			return recType.GetAbr(json);
		}

		public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

		/// <summary>
		/// Reports delta support to the host.
		/// </summary>
		public bool SupportsDelta => true;

		/// <summary>
		/// Passing null parameters throws here, before any cursor is created.
		/// </summary>
		public ICursor GetCursor(CursorParameters p) => new SimplicateCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
		{
			// A ConcurrentBag is used because the per-type lambdas add results concurrently.
			var results = new ConcurrentBag<RelatedDataRecord>();
			var id = JsonConvert.DeserializeObject<SimplicateId>(record.Id);

			// Load per type in parallel; the results are sorted & trimmed locally
			await Task.WhenAll(relatedDataTypes
				.Select(async rt =>
				{
					var srt = (SimplicateRelatedRecordType) rt;
					var filters = srt.GetFilters(id);

					// A type that yields no filters for this id is skipped and adds nothing.
					if (filters == null)
						return;

					// Each type fetches offset + limit rows, because paging happens only after the
					// results are merged. For example, offset 20 and limit 10 make each type
					// request 30 rows; after sorting by type id and then by date, rows 21 to 30
					// are returned.
					var js = await Client.ListRecordsAsync(srt.Module, srt.Id, limit: offset + limit, selectFields: srt.SelectFields, filters: filters).ConfigureAwait(false);
					foreach (var rdr in js.Data.Select(j => srt.GetRelatedDataRecordFromJson(j)))
						results.Add(rdr);
				})
			).ConfigureAwait(false);

			// Globally sort by type id & datetime, trim at X (limit) records
			var trimmed = results
				.OrderBy(rdr => rdr.Type.Id)
				.ThenBy(rdr => rdr.DateTimeUtc)
				.Skip(offset)
				.Take(limit)
				.ToArray();

			return trimmed;
		}
		
		/// <summary>
		/// Searching related data by parameters always returns an empty array.
		/// </summary>
		public Task<AddinRecord[]> GetRelatedDataBySearchParameters(IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes) => Task.FromResult(Array.Empty<AddinRecord>());
	}
}
