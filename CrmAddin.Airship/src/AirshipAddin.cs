/*
 * Connects a CRM address book to Airship so contacts can be searched, paged through a cursor,
 * opened in the browser and newly created. Load must run first: it reads the settings, raises
 * their version, keeps only the supported entity types that are enabled, advertises their record
 * types and builds the REST client, whose authorizing handler reads the token from the settings.
 * Search, GetActions and Save then work through EnabledEntityTypes and Client, converting between
 * AddressBookRecord and entities through the entity type. AirshipConfig is the settings screen: it
 * builds the controls, fills them in LoadConfig and writes them back in SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Airship.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Airship
{
	/// <summary>
	/// These attributes offer showing a record as the only action and allow adding contacts but not
	/// editing them.
	/// </summary>
	[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class AirshipAddin : CrmAddinBase, IActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
	{
		/// <summary>
		/// Serves as Description and also as the prefix of the image resource names built in
		/// GetActions, placed before the record type name.
		/// </summary>
		private const string AddinDescription = "Airship";

		//
		// Private
		//

		private static readonly ContactsEntityType _Contacts = new ContactsEntityType();
		/// <summary>
		/// The one supported type. Load filters it by the saved names, and the configuration screen
		/// lists its plural name as an option.
		/// </summary>
		internal static IEnumerable<CrmEntityTypeCursor> SupportedEntityTypes = new CrmEntityTypeCursor[]
		{
			_Contacts
		};
		public override string Description => AddinDescription;

		/// <summary>
		/// Null until Load has run, like the two properties below.
		/// </summary>
		internal AirshipRestClient Client { get; private set; }
		internal AirshipSettings Settings { get; private set; }
		internal IEnumerable<CrmEntityTypeCursor> EnabledEntityTypes { get; private set; }

		public override ICrmConfiguration CreateConfiguration()
		{
			return new AirshipConfig(this);
		}

		public AirshipAddin(string id) : base(id) { }

		/// <summary>
		/// A null storage gives default settings instead of loading them.
		/// </summary>
		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			// Load settings
			Settings = (storage == null) ? new AirshipSettings() : await AirshipSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Acts only when the stored version is older. It stamps the current version and saves, and
		/// makes no other change to the settings here.
		/// </summary>
		private async Task UpgradeSettingsAsync()
		{
			if (AirshipSettings.CurrentVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = AirshipSettings.CurrentVersion;
				await Settings.Save().ConfigureAwait(false);

			}
		}

		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);	

			await UpgradeSettingsAsync().ConfigureAwait(false);

			// Determine what entity types are ACTIVE
			EnabledEntityTypes = SupportedEntityTypes.Where(et => Settings.EnabledEntityTypeNames == null || Settings.EnabledEntityTypeNames.Contains(et.PluralName)).ToArray();

			// Advertise Address Book Record Types
			RecordTypes = EnabledEntityTypes.Select(et => new AddressBookRecordType(this, et.ApiResource, et.SingularName, et.SupportsCreate, false));

			// Initialize REST client
			var httpClient = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(CreateLoggingHttpHandler(hch), RetryRequired, GetAccessTokenAsync, "Bearer"));
			Client = new AirshipRestClient(httpClient, Settings.APIBase, Settings.Token);
		}

		/// <summary>
		/// Always false, so a failed response is never retried.
		/// </summary>
		public Task<bool> RetryRequired(HttpResponseMessage response, System.Threading.CancellationToken cancellationToken) => Task.FromResult(false);

		/// <summary>
		/// Reads Settings.Token at the time of each request rather than capturing it once.
		/// </summary>
		public Task<string> GetAccessTokenAsync(System.Threading.CancellationToken cancel) => Task.FromResult(Settings.Token);

		public override Task Unload()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Only contacts entities are mapped. Any other entity throws.
		/// </summary>
		private AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity)
		{
			if (entity is ContactsEntity) { return _Contacts.CreateAbrFromEntity(this, entity); }
			throw new NotSupportedException();
		}

		private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr)
		{
			// Matches the record's type Id against each enabled type's ApiResource. It throws
			// instead of returning null, so a disabled type fails here.
			return EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource) ?? throw new NotSupportedException($"Records of type '{abr.Type.Name}' are either disabled or not supported.");
		}

		/// <summary>
		/// Image fields may hold a pending Task&lt;RawImage&gt;. Each one is awaited in turn and
		/// replaced by its image, so callers see plain images. Values that are not tasks are left
		/// as they are.
		/// </summary>
		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			var photoFields = abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image);

			foreach (var photoField in photoFields)
			{
				if (photoField.Value is Task<RawImage> imageTask)
				{
					var img = await imageTask.ConfigureAwait(false);
					photoField.Value = img;
				}
			}
		}

		#region IActionFeature Support

		public Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));

			// The cast yields null for records that are not address book records, and GetPopUrl
			// then returns null.
			var url = GetPopUrl(addinRecord as AddressBookRecord);

			Platform.Current.OpenUrlInBrowser(url);

			return Task.CompletedTask;
		}

		/// <summary>
		/// Puts the record Id into the contact_id query parameter. A null record or a null Id gives
		/// null.
		/// </summary>
		private static string GetPopUrl(AddressBookRecord abr) => ((abr?.Id != null) ? @$"https://www.airship.co.uk/ContactManager/EditContact/__default.html?contact_id={abr.Id}" : null);

		/// <summary>
		/// Builds the action list from the capability flags of the record's entity type. A null
		/// record, or one that is not an address book record, gives an empty array.
		/// </summary>
		public AddinAction[] GetActions(AddinRecord record)
		{
			var actions = new List<AddinAction>();

			if (record != null)
			{
				var abr = record as AddressBookRecord;
				if (abr != null)
				{
					var eet = GetCrmEntityTypeFromAbr(abr);
					if (eet == null) return actions.ToArray();

					if (eet.SupportsShowRecord)
					{
						// The action name equals the method name, which is the name DoAction
						// compares against.
						actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(abr))
						{
							DisplayText = $"Show {abr.Type.Name}",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly($"{AirshipAddin.AddinDescription}{abr.Type.Name}")
						});
					}

					if (eet.SupportsShowRecordInEditMode)
					{
						// Uses the same URL as the plain show action. DoAction also sends this
						// action to ShowRecord.
						actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(abr))
						{
							DisplayText = $"Show {abr.Type.Name} in edit mode",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly($"{AirshipAddin.AddinDescription}{abr.Type.Name}")
						});
					}

					if (eet.SupportsCreatePhoneActivity)
					{
						// These call actions carry no URL and share one icon resource.
						actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
						{
							DisplayText = $"Create phone activity",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly("AirshipCall")
						});
					}

					if (eet.SupportsCreatePhoneActivityAndShow)
					{
						actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
						{
							DisplayText = $"Create and show phone activity",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly("AirshipCall")
						});
					}

					if (eet.SupportsCreatePhoneActivityAndEdit)
					{
						actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null)
						{
							DisplayText = $"Create and edit phone activity",
							ImageSet = ImageSet.FromResourcesOfCallingAssembly("AirshipCall")
						});
					}
				}
			}

			return actions.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// The comparison is ordinal and case-sensitive. A null action matches neither name and
			// falls through to the throw.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record);
			}

			if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record);
			}

			throw new NotSupportedException();

		}
		#endregion // IActionFeature Support

		#region ISearchFeature Support

		public async Task<AddressBookRecord[]> Search(SearchParameters search)
		{
			if (search == null) return Array.Empty<AddressBookRecord>();

			// Queries every enabled type in parallel and flattens the results in type order.
			// Offset and Count are then applied to the combined list, not to each type. Example:
			// with 12 results in total, Offset 10 and Count 5 return the last 2.
			return (await Task.WhenAll(EnabledEntityTypes.Select(et => et.SearchAsync(this, search))).ConfigureAwait(false)).SelectMany(rec => rec).Skip(search.Offset).Take(search.Count).Select(e => GetAbrFromCrmEntity(e)).ToArray();
		}

		#endregion // ISearchFeature Support

		#region IModifyFeature
		/// <summary>
		/// This method creates an empty record with defaults for a given record type.
		/// </summary>
		/// <param name="typeId">The internal Airship entity name.</param>
		/// <returns></returns>
		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			// The type is looked up by ApiResource among the enabled types only.
			var eet = EnabledEntityTypes.FirstOrDefault(et => et.ApiResource == typeId);
			var entity = eet.CreateEmptyEntity();

			// The internal CRM Entity type should never be exposed. Consumers should only interact with AddressBookRecord and/or subsequent AddressBookFields. Use the ABR to instantiate the required CRM Entity, and Fill it with values.
			return eet.CreateAbrFromEntity(this, entity);
		}

		/// <summary>
		/// This method creates a new Airship Contact.
		/// </summary>
		/// <param name="addressBookRecord"></param>
		/// <returns></returns>
		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));

			// This method only creates records, so a record that already has an Id is rejected.
			if (string.IsNullOrEmpty(addressBookRecord.Id) == false) throw new NotSupportedException();

			var aur = GetCrmEntityTypeFromAbr(addressBookRecord).CreateEntityFromAbr(addressBookRecord);

			// Newtonsoft serializes the entity, and the account and group fields required for
			// creation are then added to it.
			var jObj = JObject.FromObject(aur);

			jObj["account_id"] = this.Settings.AccountId;
			jObj["source_name"] = this.Settings.NewGroupName;

			var units = await this.Client.GetUnits().ConfigureAwait(false);
			// Sends one unit with the configured UnitId and a single group named NewGroupName. The
			// same name is also sent as source_name.
			var units_value = new[] { new { unit_id = this.Settings.UnitId, groups = new[] { new { name = this.Settings.NewGroupName } } } };
			// Asks Airship to preserve consent, while SMS and email permission are both sent as
			// false.
			var rules_value = new[] { new { rule_type = "preserve_consent" } };
			jObj["units"] = JToken.FromObject(units_value);
			jObj["rules"] = JToken.FromObject(rules_value);
			jObj["allow_sms"] = false;
			jObj["allow_email"] = false;
			var resultObj = await this.Client.CreateContact(jObj).ConfigureAwait(false);
			// The response is parsed back into a contacts entity, so the caller receives a record
			// built from what the server returned.
			var result = Airship.Api.ContactsEntityType.Deserialize(resultObj);

			return GetAbrFromCrmEntity(result);
		}

		/// <summary>
		/// This method not implemented by Airship. 
		/// </summary>
		/// <param name="addressBookRecord"></param>
		/// <returns></returns>
		public async Task Delete(AddressBookRecord addressBookRecord)
		{
			// Because the method is async, the exception is carried by the returned task rather
			// than thrown at the call.
			throw new NotSupportedException();
		}

		#endregion //IModifyFeature

		#region ICursorFeatureSupport
		public bool SupportsDelta => false;

		public ICursor GetCursor(CursorParameters p)
		{
			// A null parameter throws before any cursor is created.
			return new AirshipCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
		}
		#endregion // ICursorFeature Support
	}

	#region Configuration

	public class AirshipConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _Token;
		private TextBox _AccountId;
		private TextBox _UnitId;
		private TextBox _NewGroupName;
		private OptionList _enabledEntityNames;

		/// <summary>
		/// Null until LoadConfig runs.
		/// </summary>
		private AirshipSettings _currentSettings;

		public AirshipConfig(AirshipAddin addin) : base(addin)
		{
			// Runs while _currentSettings is still null, so the controls start with empty text and
			// every entity selected until LoadConfig overwrites them.
			CreateControls();
		}

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			_currentSettings.Token = _Token.Value;
			_currentSettings.AccountId = _AccountId.Value;
			_currentSettings.UnitId = _UnitId.Value;
			_currentSettings.NewGroupName = _NewGroupName.Value;
			// Each selected value is cast with as, so a value that is not a string is stored as
			// null.
			_currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			_currentSettings = (storage == null) ? new AirshipSettings() : await AirshipSettings.LoadAsync(storage).ConfigureAwait(false);

			_Token.Value = this._currentSettings.Token;
			_AccountId.Value = this._currentSettings.AccountId;
			_UnitId.Value = this._currentSettings.UnitId;
			_NewGroupName.Value = this._currentSettings.NewGroupName;
			// Uses the same rule as Load: a null list selects every supported type.
			_enabledEntityNames.SelectedValues = this._currentSettings.EnabledEntityTypeNames ?? AirshipAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();
		}

		private void CreateControls()
		{
			var airshipAddin = (AirshipAddin)Addin;

			_Token = new TextBox { Label = "Token", Value = _currentSettings?.Token ?? "" };
			_AccountId = new TextBox { Label = "Account Id", Value = _currentSettings?.AccountId ?? "" };
			_UnitId = new TextBox { Label = "Unit Id", Value = _currentSettings?.UnitId ?? "" };
			_NewGroupName = new TextBox { Label = "Group Name", Value = _currentSettings?.NewGroupName ?? "" };
			_enabledEntityNames = new OptionList(AirshipAddin.SupportedEntityTypes.Select(et => et.PluralName)) { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? AirshipAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray() };
			// Clearing first keeps repeated calls from adding duplicates. The AddRange order is
			// the order Controls returns.
			_controls.Clear();
			_controls.AddRange(new BaseControl[] { _Token, _AccountId, _UnitId, _NewGroupName, _enabledEntityNames });
		}
	}
	#endregion // Configuration
}
