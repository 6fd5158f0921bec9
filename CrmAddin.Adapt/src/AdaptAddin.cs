/*
 * Connects the host's CRM add-in framework to an Adapt server: Load reads stored settings, raises
 * their version, builds the enabled record types from them and then creates and logs on a REST
 * client, so Settings must exist before RecordTypes and Client are built. Search fans a query out
 * to every enabled record type and pages the merged results, GetActions and DoAction offer and
 * carry out a show-record action that opens a browser URL, and GetRelatedData fetches related
 * records per related-data type through the client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Resources;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Platform;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Adapt
{
	[CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
	public sealed class AdaptAddin : CrmAddinBase, IActionFeature, ISearchFeature, IRelatedDataFeature
	{
		private const string AddinDescription = "Adapt";
		        /// <summary>
		        /// Plural record-type names offered in the configuration and used there as the
		        /// default selection when no enabled list is stored.
		        /// </summary>
		        internal static readonly string[] SupportedRecordTypeNames = {Api.AdaptCandidateRecordType.PluralName, Api.AdaptContactRecordType.PluralName};

		/// <summary>
		/// Shared across all add-in instances, keyed by the type string passed to GetImage.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		
		/// <summary>
		/// Loads each image once: looks up the resource named "Adapt" plus the key (for example
		/// "AdaptCall"), and if that yields null falls back to the "AdaptAddin" resource.
		/// </summary>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key) ?? ImageSet.FromResourcesOfCallingAssembly("AdaptAddin"));

		public override string Description => AddinDescription;
		
		internal AdaptSettings Settings { get; private set; }
		internal AdaptRestClient Client { get; private set; }

		public AdaptAddin(string id) : base(id)
		{
		}

		public override ICrmConfiguration CreateConfiguration() => new AdaptConfig(this);

		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			// Names are matched case-insensitively against the two supported types; any other name
			// maps to null and is filtered out.
			RecordTypes = Settings.EnabledRecordTypeNames
				.Select(etn =>
					etn.Equals(Api.AdaptCandidateRecordType.PluralName, StringComparison.OrdinalIgnoreCase) ? (CrmRecordType)new Api.AdaptCandidateRecordType(this) :
						etn.Equals(Api.AdaptContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase) ? new Api.AdaptContactRecordType(this) : null)
				.Where(rt => rt != null);

			// Runs last because it reads the connection values from Settings.
			await InitializeClientAsync().ConfigureAwait(false);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			if (storage != null)
			{
				Settings = await AdaptSettings.LoadAsync(storage).ConfigureAwait(false);
			}
			else
			{
				Settings = new AdaptSettings();
			}
		}

		private async Task UpgradeSettingsAsync()
		{
			const int newMajorVersion = 1;
			// Stored settings below version 1 are raised to 1 and saved at once; settings already
			// at 1 or above are left unchanged.
			if (newMajorVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = newMajorVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		private async Task InitializeClientAsync()
		{
			var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
			// The API root is the configured base URL with a "/" suffix applied by AddSuffix,
			// followed by "api/", so relative request paths resolve under "<base>/api/".
			httpClient.BaseAddress =
				new Uri(Settings.BaseUrl.AddSuffix("/", StringComparison.OrdinalIgnoreCase) + "api/");

			Client = new AdaptRestClient(httpClient,
				Settings.Domain, Settings.Username, Settings.Password,
				Settings.Profile, Settings.Locale,
				Settings.DateFormat, Settings.TimeZone, Settings.TimeFormat);

			await Client.LogOnAsync().ConfigureAwait(false);
		}

		public override Task Unload() => Task.CompletedTask;

		/// <summary>
		/// Image fields may hold a pending Task&lt;RawImage&gt; instead of an image; each such task
		/// is awaited and the field is overwritten with the finished image, while other values are
		/// left alone.
		/// </summary>
		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
			{
				if (field.Value is Task<RawImage> task)
				{
					var finalValue = await task.ConfigureAwait(false);
					field.Value = finalValue;
				}
			}
		}

		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			if (searchParameters == null)
				return Array.Empty<AddressBookRecord>();

			// All record types are searched concurrently; paging is applied only after the results
			// are merged.
			var t = await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false);
			// Sorting by type id and then record id gives a fixed order, so Offset and Count
			// select the same slice on repeated calls.
			var records = t
			              .SelectMany(abr => abr)
			              .OrderBy(abr => abr.Type.Id)
			              .ThenBy(abr => abr.Id)
			              .Skip(searchParameters.Offset)
			              .Take(searchParameters.Count);
			if (searchParameters.WithPictures)
			{
				await Task.WhenAll(records.Select(abr =>
				{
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
			var ret = new List<AddinAction>();
			if (record != null)
			{
				// Address book records get one action per capability their record type reports, so
				// they can receive up to four actions; related data records reuse their own icon,
				// and null or other records give an empty array.
				if (record is AddressBookRecord && ((AddressBookRecord)record).Type is CrmRecordType addressBookRt)
				{
					if (addressBookRt.SupportsShowRecord)
					{
						ret.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + addressBookRt.Name, ImageSet = GetImage(addressBookRt.Name) });
					}

					if (addressBookRt.SupportsCreatePhoneActivity)
					{
						ret.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity", ImageSet = GetImage("Call") });
					}
					if (addressBookRt.SupportsCreatePhoneActivityAndShow)
					{
						ret.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) { DisplayText = "Create and show phone activity", ImageSet = GetImage("Call") });
					}
					if (addressBookRt.SupportsCreatePhoneActivityAndEdit)
					{
						ret.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null) { DisplayText = "Create and edit phone activity", ImageSet = GetImage("Call") });
					}
				}
				else if (record is RelatedDataRecord && ((RelatedDataRecord)record).Type is Api.AdaptRelatedDataType rdrt)
				{
					if (rdrt.SupportsShow)
					{
						ret.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + rdrt.Name, ImageSet = ((RelatedDataRecord)record).Icon });
					}
				}
			}
			return ret.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// Only "ShowRecord" is handled; a null action or any other action name falls through
			// to NotSupportedException.
			if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record);
			}

			throw new NotSupportedException();
		}

		private Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null)
				throw new ArgumentNullException(nameof(addinRecord));

			string url = GetPopUrl(addinRecord);
			if (url == null)
				throw new NotSupportedException(
					$"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
			Platform.Current.OpenUrlInBrowser(url);

			return Task.CompletedTask;
		}

		private string GetPopUrl(AddinRecord addinRecord)
		{
			// URL format: <base url>/ext_request.html?entityId=17:1568
			return Settings.BaseUrl.AddSuffix("/", StringComparison.OrdinalIgnoreCase) + "ext_request.html?entityId=" + addinRecord.Id;
		}

		/// <summary>
		/// Each related-data type's Id is a path template whose ":id" is replaced by the record's
		/// Id. Types are queried one after another, and only offset + limit records are collected:
		/// with offset 5 and limit 10, a first type returning 12 items contributes 12, the next
		/// contributes at most 3, and the result is items 5 through 14.
		/// </summary>
		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset,
			int limit)
		{
			var results = new List<RelatedDataRecord>();
			foreach (Api.AdaptRelatedDataType rdrType in relatedDataTypes.Cast<Api.AdaptRelatedDataType>())
			{
				var relatedJsons = (await Client.GetRelatedAsync(rdrType.Id.Replace(":id", record.Id)).ConfigureAwait(false));

				results.AddRange(relatedJsons.Take(offset + limit - results.Count).Select(json => rdrType.GetRelatedDataRecordFromJson(json)));

				// don't rely on Take to shortcut evaluation, since it doesn't
				if (results.Count >= offset + limit) break;
			}
			return results.Skip(offset).Take(limit).ToArray();
		}
		
		public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search,
			RelatedDataRecordType[] relatedDataTypes)
		{
			// Searching related data by parameters always yields an empty array.
			return Task.FromResult(Array.Empty<AddinRecord>());
		}
	}
}
