/*
 * Connects the host's CRM add-in interfaces to the Workbooks API: it loads settings, logs a client
 * in, builds record-type metadata, and then serves search, actions, phone-activity creation,
 * record creation and related-data paging. Load must finish before any other member is used,
 * because Search, Save and GetRelatedData all rely on Client and RecordTypes, which Load sets.
 * Record ids are split on '|': the segment at index 1 is treated as the numeric Workbooks object
 * id, and the last segment is opened as the record's URL. Images are cached per type name in a
 * static dictionary that every instance shares.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using CrmAddin.Workbooks.Api;

namespace CrmAddin.Workbooks
{
	[CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class WorkbooksAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature,
		IModifyFeature, ISearchFeature, IRelatedDataFeature
	{
		private const string AddinDescription = "Workbooks";

		public override string Description => AddinDescription;

		internal WorkbooksSettings Settings { get; private set; }

		internal WorkbooksApiClient Client { get; private set; }

		/// <summary>
		/// Shared by all instances and never cleared. Whatever GetOrAdd produces for a key,
		/// including null, stays cached for that key.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
		private static readonly HttpClient _photoDownloader = HttpClientFactory.Default.CreateHttpClient();

		internal static ImageSet GetImage(string type)
		{
			// Looks up the resource named "Workbooks" plus the type, for example "WorkbooksCall".
			// If that resource exists but contains no images, the plain "Workbooks" resource is
			// used instead. A null set is returned unchanged, because the comparison with false
			// fails when Images is null.
			return _cachedImages.GetOrAdd(type, key =>
			{
				var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
				return imageSet?.Images?.Any() == false ? ImageSet.FromResourcesOfCallingAssembly(AddinDescription) : imageSet;
			});
		}

		public WorkbooksAddin(string id) : base(id)
		{
		}

		public override ICrmConfiguration CreateConfiguration()
		{
			return new WorkbooksConfig(this);
		}

		/// <summary>
		/// Order matters: the upgrade reads and saves Settings, the client needs Settings.ApiKey,
		/// and the record-type setup issues requests through the logged-in Client.
		/// </summary>
		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			await InitializeClientAsync().ConfigureAwait(false);
			await InitializeRecordTypesAsync().ConfigureAwait(false);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// A null storage yields default settings instead of loaded ones.
			if (storage == null) Settings = new WorkbooksSettings();
			else Settings = await WorkbooksSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			const int thisVersion = 1;
			// The only upgrade step is stamping the new version and saving, so a later load with
			// version 1 skips this block.
			if (thisVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");

				Settings.Version = thisVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		private async Task InitializeClientAsync()
		{
			var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			Client = new WorkbooksApiClient(httpClient, Settings.ApiKey);
			await Client.LoginAsync().ConfigureAwait(false);
		}

		private async Task InitializeRecordTypesAsync()
		{
			var builtInTypeShortNames = new List<string>();
			var customTypeShortNames = new List<string>();
			// Enabled names that match a built-in display name, compared case-insensitively,
			// become built-in short names. Any other name is passed through as a custom type name.
			foreach (var etn in Settings.EnabledRecordTypeNames)
			{
				var shortName = WorkbooksSettings.BuiltInClassDisplayNames.FirstOrDefault(kvp => kvp.Value.Equals(etn, StringComparison.OrdinalIgnoreCase)).Key;
				if (!String.IsNullOrEmpty(shortName)) builtInTypeShortNames.Add(shortName);
				else customTypeShortNames.Add(etn);
			}

			// Started without awaiting, so the built-in metadata request runs while the
			// custom-type requests below proceed. It is awaited further down.
			var builtInMetadataTask = Client.GetMetadataTypesAsync(builtInTypeShortNames.ToArray());
			var customTypesResponse = await Client.GetCustomRecordTypesAsync("name_plural", customTypeShortNames.ToArray()).ConfigureAwait(false);
			// Fetches metadata for each custom type concurrently, using its route suffix under
			// "custom_record/".
			var customTypeMetadataResponses =
				await Task.WhenAll(customTypesResponse.Data.Select(md => Client.GetMetadataAsync("custom_record/" + md.RouteSuffix))).ConfigureAwait(false);
			var customTypeMetadata = customTypeMetadataResponses.Select(r => r.Data); 
			var builtInMetadata = (await builtInMetadataTask.ConfigureAwait(false)).Data;
			// Custom types come first, then built-in ones, and RecordTypes keeps that order.
			var metadata = customTypeMetadata.Concat(builtInMetadata);
			// A single request fetches phone_link and email_link custom fields for all collected
			// class names. The loop then gives each metadata entry only the fields whose
			// ResourceType equals its ClassName.
			var customFieldsResp = await Client.GetCustomFieldsAsync(new[] { "phone_link", "email_link" }, metadata.Select(md => md.ClassName).ToArray()).ConfigureAwait(false); 
			foreach (var meta in metadata)
			{
				meta.SetCustomFields(customFieldsResp.Data.Where(cf => cf.ResourceType == meta.ClassName).ToArray());
			}

			// One set of related-record types (notes, activities, cases) is shared by every record
			// type.
			var rrt = new WorkbooksRelatedRecordType[] { new WorkbooksRelatedNoteType(this), new WorkbooksRelatedActivityType(this), new WorkbooksRelatedCaseType(this) };
			RecordTypes = metadata.Select(meta => new WorkbooksRecordType(this, meta, rrt));
		}

		public override async Task Unload()
		{
			try
			{
				if (Client != null)
				{
					// Client and RecordTypes are cleared only after logout succeeds. If logout
					// throws, the exception is logged and swallowed, and both keep their values.
					await Client.LogoutAsync().ConfigureAwait(false);
					Client = null;
					RecordTypes = null;
				}
			}
			catch (Exception e)
			{
				Logger.Exception(e);
			}
		}

		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			var fieldsWithAPhoto = abr.Fields.Where(e => e.Descriptor.FieldType == FieldType.Image);
			foreach (var field in fieldsWithAPhoto)
			{
				// Image fields may hold a pending Task<RawImage>, and this replaces it with the
				// downloaded result. That result can be null when DownloadPhoto failed.
				if (field.Value is Task<RawImage> task)
				{
					var rawImage = await task.ConfigureAwait(false);
					field.Value = rawImage;
				}
			}
		}

		internal static async Task<RawImage> DownloadPhoto(string url)
		{
			try
			{
				// Any download failure is logged and turned into a null image rather than an
				// exception.
				return new RawImage(await _photoDownloader.GetByteArrayAsync(url).ConfigureAwait(false));
			}
			catch (Exception e)
			{
				Logger.Exception(e);
				return null;
			}
		}

		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			if (searchParameters == null) return Array.Empty<AddressBookRecord>();
			var results = await Task.WhenAll(RecordTypes.Select(rt => (rt as WorkbooksRecordType).SearchAsync(searchParameters))).ConfigureAwait(false);
			// Each record type searches with the same parameters, and Offset and Count are applied
			// to the combined list. For example, with two types returning 8 records each, Offset
			// 10 and Count 5 give the second type's records at indices 2 to 6.
			var records = new List<AddressBookRecord>(results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count));
			// Selects person-lead records whose id does not end in '|'. For these, the last
			// segment is a sales-lead number that still needs replacing with a URL.
			var jobTitles = records.Where(abr =>
				((WorkbooksRecordType)abr.Type).Metadata.ClassName == "Private::Crm::PersonLeadParty" && abr.Id[abr.Id.Length - 1] != '|');

			if (jobTitles.Any())
			{
				// Duplicate sales-lead numbers are collapsed, so each is requested once.
				var ids = jobTitles.Select(abr => Int64.Parse(abr.Id.Split('|').Last())).Distinct().ToArray();
				Dictionary<long, string> objectUrlById = await Client.GetSalesLeadsObjectUrlsByIds(ids).ConfigureAwait(false);

				for (int i = 0; i < records.Count; i++)
				{
					if (((WorkbooksRecordType)records[i].Type).Metadata.ClassName == "Private::Crm::PersonLeadParty" && records[i].Id[records[i].Id.Length - 1] != '|')
					{
						var idParts = records[i].Id.Split('|');
						var salesLeadsId = Int64.Parse(idParts[2]);
						// Keeps the first two id segments and replaces the third with the
						// looked-up object URL. If no URL was found it uses an empty string, which
						// leaves the id ending in '|'.
						records[i] = records[i].AssignId(idParts[0] + "|" + idParts[1] + "|" + (objectUrlById.TryGetValue(salesLeadsId, out var url) ? url : ""));
					}
				}
			}

			if (searchParameters.WithPictures)
			{
				await Task.WhenAll(records.Select(abr =>
				{
					// The catch only covers exceptions raised synchronously while starting the
					// wait. Such a failure is logged and replaced by a completed task.
					try
					{
						return AwaitPhotosAsync(abr);
					}
					catch (Exception e)
					{
						Logger.Exception(e);
						return Task.CompletedTask;
					}
				})).ConfigureAwait(false);
			}

			return records.ToArray();
		}

		public AddinAction[] GetActions(AddinRecord record)
		{
			var result = new List<AddinAction>();
			if (record != null)
			{
				if (record is AddressBookRecord abr)
				{
					// Address-book records whose type is not a CrmRecordType get an empty action
					// list.
					if (!(abr.Type is CrmRecordType crmType))
					{
						return result.ToArray();
					}

					if (crmType.SupportsShowRecord)
					{
						result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
						{
							DisplayText = $"Show {crmType.Name}",
							ImageSet = GetImage(crmType.Name)
						});
					}
					if (crmType.SupportsCreatePhoneActivity)
					{
						result.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
						{
							DisplayText = "Create phone activity",
							ImageSet = GetImage("Call"),
						});
					}

					if (crmType.SupportsCreatePhoneActivityAndShow)
					{
						result.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
						{
							DisplayText = "Create and show phone activity",
							ImageSet = GetImage("Call"),
						});
					}
				}
				else if (record is RelatedDataRecord rdr)
				{
					// Related records get a show action only when their type is a Workbooks
					// related type that reports SupportsShow.
					if (rdr.Type is WorkbooksRelatedRecordType workbooksRdrType && workbooksRdrType.SupportsShow)
					{
						result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
						{
							DisplayText = $"Show {workbooksRdrType.Name}",
							ImageSet = rdr.Icon
						});
					}
				}
			}

			return result.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// Only "ShowRecord" is handled. A null action has a null Action, so it falls through
			// to NotSupportedException.
			if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				if (addinAction?.Record == null) throw new ArgumentNullException(nameof(addinAction));
				// The URL stored when the action was built takes precedence, and the record id is
				// used as a fallback.
				var url = addinAction.Url ?? GetPopUrl(addinAction.Record);
				if (String.IsNullOrEmpty(url)) throw new NotSupportedException($"Cannot determine url to show {addinAction.Record.GetType().Name} record with id {addinAction.Record.Id}");
				Platform.Current.OpenUrlInBrowser(url);
				return Task.CompletedTask;
			}

			throw new NotSupportedException();
		}

		private static string GetPopUrl(AddinRecord addinRecord)
		{
			// Returns the id's last '|' segment. An id without '|' is returned whole, and a null
			// record or id gives null.
			return addinRecord?.Id?.Split('|').LastOrDefault();
		}

		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// Only call activities on address-book records are accepted, and each of the two
			// create actions maps to one CreatePhoneActivity call.
			if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord abr))
			{
				throw new NotSupportedException();
			}

			if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return CreatePhoneActivity(abr, callActivity);
			}
			else if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return CreatePhoneActivity(abr, callActivity, true);
			}

			throw new NotSupportedException();
		}

		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
		{
			var parentRecType = (WorkbooksRecordType)record.Type;
			// Dates use the invariant culture with a literal "UTC" text, and an open call gets no
			// end date. Each newline in the description is preceded by "<br/>". The duration is
			// truncated to whole seconds, so 90.7 s becomes 90. The linked object id is parsed
			// from id segment 1.
			var recordInfo = new
			{
				start_date = call.Start.ToString("ddd MMM dd HH:mm:ss UTC yyyy", CultureInfo.InvariantCulture),
				end_date = call.Completed ? (call.Start + call.Duration).ToString("ddd MMM dd HH:mm:ss UTC yyyy", CultureInfo.InvariantCulture) : null,
				object_manager = parentRecType.Metadata.ClassName,
				description = call.Description.Replace(Environment.NewLine, "<br/>" + Environment.NewLine),
				duration = (long)call.Duration.TotalSeconds,
				object_id = Int64.Parse(record.Id.Split('|')[1]),
				list = "Phone call",
				name = call.Subject.Ellipsis(255, ""),
				object_manager_meta = "Private::Activity::Task",
				status = call.Completed ? "Complete" : "Underway"
			};
			// The task is created under "activity/tasks", but the response is parsed by the
			// related type whose Id is "activity/activities".
			var json = await Client.CreateRecordAsync("activity/tasks", JObject.FromObject(recordInfo)).ConfigureAwait(false);
			var activity = ((WorkbooksRelatedRecordType)parentRecType.RelatedDataRecordTypes.FirstOrDefault(f => f.Id == "activity/activities"))
				.GetRelatedDataRecordFromJson(json);
			if (showAfterCreate)
			{
				var url = GetPopUrl(activity);
				Platform.Current.OpenUrlInBrowser(url);
			}
			return activity;
		}

		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			var rec = (WorkbooksRecordType)FindAddressBookRecordTypeById(typeId);
			return rec.GetAddressBookRecordFromJson(new JObject());
		}

		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
			{
				throw new ArgumentNullException(nameof(addressBookRecord));
			}

			// Only new records, those with an empty id, can be saved. Updating an existing record
			// is rejected.
			if (!String.IsNullOrEmpty(addressBookRecord.Id))
			{
				throw new NotSupportedException();
			}

			var recType = (WorkbooksRecordType)addressBookRecord.Type;
			recType.EnsureRequiredFieldsAreSet(addressBookRecord);
			var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);


			var isPerson = recType.Metadata.ClassName == "Private::Crm::Person";
			// For people with a company name, employer_name is dropped and employer_link is set to
			// an organisation id instead.
			if (isPerson && !String.IsNullOrEmpty(addressBookRecord.CompanyName))
			{
				json.Remove("employer_name");
				// Asks for at most one organisation whose name exactly equals the company name.
				var response = await Client.SearchAsync("crm/organisations", WorkbooksSettings.IdOnly, "", 0, 1,
					new[] { new SearchFilter { Field = "name", FilterType = "eq", Criteria = addressBookRecord.CompanyName } }).ConfigureAwait(false);
				// If no organisation matches, one is created with that name and its new id is
				// linked.
				if (response.Total == 0)
				{
					var newOrg = await Client.CreateRecordAsync("crm/organisations", new JObject(new JProperty("name", addressBookRecord.CompanyName))).ConfigureAwait(false);
					json["employer_link"] = (long)newOrg["id"];
				}
				else json["employer_link"] = (long)response.Data[0]["id"];
			}

			// The record returned by the created response replaces the input, so the caller
			// receives the server-assigned id and fields.
			json = await Client.CreateRecordAsync(recType.Id, json).ConfigureAwait(false);
			addressBookRecord = recType.GetAddressBookRecordFromJson(json);
			return addressBookRecord;
		}

		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new NotSupportedException();
		}

		public bool SupportsDelta => true;

		public ICursor GetCursor(CursorParameters p)
		{
			if (p == null) throw new ArgumentNullException(nameof(p));
			return new WorkbooksCursor(this, p);
		}

		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
		{
			// The parent's numeric id comes from id segment 1, and its class name is used to
			// filter related records.
			string parentId = record.Id.Split('|')[1];
			string parentClass = ((WorkbooksRecordType)((AddressBookRecord)record).Type).Metadata.ClassName;

			var records = new ConcurrentBag<RelatedDataRecord>();
			int maxRecords = offset + limit;
			// Every related type must fetch up to offset + limit records, because sorting and the
			// offset are applied only after all types are merged. Pages are capped at 100 records.
			int pageLimit = Math.Min(maxRecords, 100);
			await Task.WhenAll(relatedDataTypes.Cast<WorkbooksRelatedRecordType>().Select(async rdt =>
			{
				int pageStart = 0;
				int recordsGot = 0;
				// Stops once enough records are collected or a short page shows there are no more.
				// For example, offset 150 and limit 50 give a maximum of 200 and pages of 100, so
				// at most two requests per type.
				while (recordsGot < maxRecords)
				{
					var response = await Client.SearchAsync(rdt.Id, rdt.Columns, "AND", pageStart, pageLimit, rdt.GetFilters(parentClass, parentId)).ConfigureAwait(false);
					pageStart += response.Data.Length;
					foreach (var jo in response.Data)
					{
						records.Add(rdt.GetRelatedDataRecordFromJson(jo));
					}
					recordsGot += response.Data.Length;
					if (response.Data.Length < pageLimit) break;
				}
			})).ConfigureAwait(false);

			// Merged records are sorted by type id, then record id, to give a stable order before
			// the offset and limit are applied.
			return records.OrderBy(rdr => rdr.Type.Id).ThenBy(rdr => rdr.Id).Skip(offset).Take(limit).ToArray();
		}

		public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
		{
			// Searching related data by parameters always returns an empty result.
			return Task.FromResult(Array.Empty<AddinRecord>());
		}
	}
}
