/*
 * Runs Surefire as a CRM add-in. It loads and upgrades settings, decides which record types are
 * enabled, builds the REST client, answers searches and offers a Show action that opens a record's
 * link in the browser. Load must run before Search or GetActions, since it sets Settings,
 * EnabledEntityTypes, RecordTypes and Client. Search fans out to each enabled type, merges the
 * results, pages them and converts them to address book records. The Show action reads the
 * contactURL value back out of the JSON record id built in ContactEntityType.Deserialize.
 */
namespace CrmAddin.Surefire
{
	using Api;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Graphics;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Storage;

	[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
	public sealed class SurefireAddin : CrmAddinBase, IActionFeature, ISearchFeature
	{
		private const string AddinDescription = "Surefire";

		/// <summary>
		/// This single instance is both the listed supported type and the converter used in
		/// GetAbrFromCrmEntity.
		/// </summary>
		private static readonly ContactEntityType _contactentitys = new ContactEntityType();

		/// <summary>
		/// The default enabled names in SurefireSettings and the options in SurefireConfig are both
		/// built from the PluralName values of this list.
		/// </summary>
		internal static IEnumerable<CrmEntityType> SupportedEntityTypes = new CrmEntityType[]
		{
			_contactentitys
		};

		public override string Description => AddinDescription;

		internal SurefireSettings Settings { get; private set; }

		internal SurefireRestClient Client { get; private set; }

		internal IEnumerable<CrmEntityType> EnabledEntityTypes { get; private set; }

		public override ICrmConfiguration CreateConfiguration() => new SurefireConfig(this);

		public SurefireAddin(string id)
			: base(id)
		{ }

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Null storage, or storage without a settings key, yields defaults that carry no
			// storage of their own.
			this.Settings = storage == null ? new SurefireSettings() : await SurefireSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			// Defaults already have Version equal to CurrentVersion, so Save is reached only for
			// settings read from storage, which SaveTo needs because it throws on null storage.
			if (SurefireSettings.CurrentVersion > this.Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...", nameof(this.UpgradeSettingsAsync));

				// store current settings
				this.Settings.Version = SurefireSettings.CurrentVersion;

				await this.Settings.Save().ConfigureAwait(false);
			}
		}

		public override async Task Load(IKeyValueStorage storage)
		{
			await this.InitializeSettingsAsync(storage).ConfigureAwait(false);
			await this.UpgradeSettingsAsync().ConfigureAwait(false);

			// determine which record types this Addin supports and which of those are enabled
			this.EnabledEntityTypes = SurefireAddin.SupportedEntityTypes.Where(et => this.Settings.EnabledEntityTypeNames.Contains(et.PluralName)).ToArray();
			// Each record type's id is the entity type's ApiResource, which
			// GetCrmEntityTypeFromAbr later matches against.
			this.RecordTypes = this.EnabledEntityTypes.Select(et => new AddressBookRecordType(this, et.ApiResource, et.SingularName, et.SupportsCreate));

			// The client keeps the tenant, key and endpoint read here until Load runs again.
			this.Client = new SurefireRestClient(this.Settings.APIBase, this.Settings.TenantId, this.Settings.ApiKey);
		}

		public override Task Unload()
		{
			return Task.CompletedTask;
		}

		private AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity)
		{
			switch (entity)
			{
				// ContactEntity is the only entity handled; any other kind throws
				// NotSupportedException.
				case ContactEntity contactentity: return _contactentitys.CreateAbrFromEntity(this, entity);
				default: throw new NotSupportedException();
			}
		}

		private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr)
		{
			// Throws when the record's type is disabled or unknown, so callers such as GetActions
			// fail rather than return nothing.
			return this.EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource) ?? throw new NotSupportedException("Records of type '" + abr.Type.Name + "' are either disabled or not supported.");
		}

		public async Task<AddressBookRecord[]> Search(SearchParameters search)
		{
			if (search == null)
			{
				return Array.Empty<AddressBookRecord>();
			}

			// Offset and Count are applied locally after merging every type's results. For
			// example, Offset 10 and Count 5 over 30 results yield items 11 to 15.
			return (await Task.WhenAll(this.EnabledEntityTypes.Select(et => et.SearchAsync(this, search))).ConfigureAwait(false))
				.SelectMany(rec => rec)
				.Skip(search.Offset)
				.Take(search.Count)
				.Select(e => this.GetAbrFromCrmEntity(e))
				.ToArray();
		}

		public AddinAction[] GetActions(AddinRecord record)
		{
			var actions = new List<AddinAction>();

			// 'AddinRecord' fit only for this, no 'switch' needed.
			if (record is AddressBookRecord abr)
			{
				var keymailbox = this.GetCrmEntityTypeFromAbr(abr);

				// Enabled entity types supporting "Show" are fine.
				// Supporting "Show" doesn't necessarily mean supporting pop URLs, works only if we supply a pop URL and want the Addin to open it.
				if (keymailbox.SupportsShowRecord)
				{
					// The pop URL found here becomes the action's argument, or null if none is
					// found; ShowRecord itself works it out again from the record.
					actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, TryGetPopUrl(record, out var url) ? url : null)
					{
						DisplayText = "Show " + abr.Type.Name,
						ImageSet = ImageSet.FromResourcesOfCallingAssembly($"{SurefireAddin.AddinDescription}{abr.Type.Name}"),
					});
				}
			}

			return actions.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// A null action or any action name other than ShowRecord falls through to
			// NotImplementedException.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal) == true)
			{
				return ShowRecord(addinAction.Record);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>Shows a record in its native Addin when no pop URL can be created.</summary>
		public static Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null)
			{
				throw new ArgumentNullException(nameof(addinRecord));
			}

			// GetPopUrl throws if the id is not JSON, and returns null if the id has no contactURL
			// key.
			var url = CrmAddin.Surefire.SurefireAddin.GetPopUrl(addinRecord);

			IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		private static bool TryGetPopUrl(AddinRecord record, out string popUrl)
		{
			popUrl = null;

			// Any exception from parsing the id is logged as a warning and turned into a false
			// result.
			try
			{
				// attempt to get a pop url. usually works.
				if (record?.Id != null)
				{
					popUrl = CrmAddin.Surefire.SurefireAddin.GetPopUrl(record);
				}
			}
			catch (Exception x)
			{
				// may fail, but thats ok
				Logger.Warning($"Failed to get pop url for record with id '{record?.Id}': {x.Message}", nameof(TryGetPopUrl));
			}

			return popUrl != null;
		}

		private static string GetPopUrl(AddinRecord addinRecord)
		{
			var id = addinRecord.Id;
			// JObject.Parse throws on an id that is not a JSON object, such as one never set by
			// Deserialize.
			var json = JObject.Parse(id);
			var userId = (string)json["contactURL"];
			return userId;
		}
	}
}
