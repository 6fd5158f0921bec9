/*
 * Connects the host CRM add-in framework to a SuiteCRM instance through its V8 JSON API. Load has
 * to run first: it reads and version-stamps the settings, builds a client-credentials OAuth client
 * that writes changed tokens back to the settings, wraps it in an authorizing HttpClient, and then
 * asks the server for field metadata to build one record type per enabled module. Search, actions
 * and saving all depend on the Client and RecordTypes that Load sets. Record ids have the form
 * "Module/id", and both pop-URL building and call creation split on that slash.
 */
using CrmAddin.SuiteCrm.Api;
using CrmAddin.SuiteCrm.RecordTypes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SuiteCrm
{
	[CrmAddinDescription(Author = "GALRIVEX", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class SuiteCrmAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
	{
		/// <summary>
		/// The same text is also used as the OAuth client's display name.
		/// </summary>
		private const string AddinDescription = "SuiteCRM";

		/// <summary>
		/// Static, so every add-in instance shares it; it is keyed by the image name passed to
		/// GetImage.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new();

		public override string Description => AddinDescription;

		internal SuiteCrmSettings Settings { get; private set; }

		internal SuiteCrmV8Client Client { get; private set; }

		public SuiteCrmAddin(string id)
			: base(id)
		{
		}
		public override ICrmConfiguration CreateConfiguration()
		{
			return new SuiteCrmConfig(this);
		}
		private SuiteCrmV8Client CreateApiClient(OAuthClient oauth)
		{
			// Each request goes through the logging handler wrapped by the authorizing handler,
			// which takes its bearer token and retry decision from the OAuth client.
			var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), oauth.RetryRequired, oauth.GetAccessTokenAsync, "Bearer"));
			httpClient.BaseAddress = SuiteCrmSettings.GetV8Url(Settings.Url);
			return new SuiteCrmV8Client(httpClient);
		}
		internal static OAuthClient CreateOAuthClient(SuiteCrmSettings settings)
		{
			// The predicate returns true only for 401 Unauthorized responses.
			var oauth = new OAuthClient(AddinDescription, GetImage("Addin"), (hrm, t) => Task.FromResult(hrm.StatusCode == System.Net.HttpStatusCode.Unauthorized))
			{
				ClientId = settings.ClientId,
				ClientSecret = settings.ClientSecret,
				GrantType = "client_credentials",
				TokenEndpoint = SuiteCrmSettings.GetAccessTokenUrl(settings.Url),
				AlternativeClientAuth = true
			};
			// Tokens are persisted only when the settings have backing storage, so settings built
			// without storage keep their tokens in memory only.
			oauth.TokensChanged += (sender, e) =>
			{
				if (settings.Storage != null)
				{
					settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
					settings.Save();
				}
			};
			return oauth;
		}
		/// <summary>
		/// The order matters: the OAuth client and the API client read Settings, and record type
		/// initialization calls Client for field metadata.
		/// </summary>
		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			OAuthClient oauth = CreateOAuthClient(Settings);
			Client = CreateApiClient(oauth);
			await InitializeRecordTypesAsync().ConfigureAwait(false);
		}
		private async Task InitializeRecordTypesAsync()
		{
			var rt = new List<SuiteCrmRecordTypeBase>();
			// Modules are queried one after another, one metadata request each. A module id
			// outside these four is still queried but produces no record type. Leads and Prospects
			// share one class and differ only in type id and display name.
			foreach (string mod in Settings.EnabledModuleIds)
			{
				string[] f = await GetPhoneAttributeNames(mod).ConfigureAwait(false);
				if (mod == "Accounts")
				{
					rt.Add(new SuiteCrmAccountRecordType(this, f));
				}
				else if (mod == "Contacts")
				{
					rt.Add(new SuiteCrmContactRecordType(this, f));
				}
				else  if (mod == "Leads")
				{
					rt.Add(new SuiteCrmLeadProspectRecordType(this, "Leads", "Lead", f));
				}
				else if (mod == "Prospects")
				{
					rt.Add(new SuiteCrmLeadProspectRecordType(this, "Prospects", "Target", f));
				}
			}
			this.RecordTypes = rt.ToArray();
		}
		private async Task<string[]> GetPhoneAttributeNames(string module)
		{
			Dictionary<string, SuiteCrmFieldMetadata> fields = await this.Client.GetModuleFieldsAsync(module).ConfigureAwait(false);
			// For example, fields {phone_work: phone, name: name} give ["phone_work"].
			return fields.Where(f => f.Value.Type == "phone").Select(kvp => kvp.Key).ToArray();
		}
		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			if (storage == null)
				this.Settings = new SuiteCrmSettings();
			else
				this.Settings = await SuiteCrmSettings.LoadAsync(storage).ConfigureAwait(false);
		}
		private async Task UpgradeSettingsAsync()
		{
			// Stored settings below version 1 are only re-stamped and saved; there is no other
			// migration step.
			const int currentSettingsVersion = 1;
			if (currentSettingsVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");
				Settings.Version = currentSettingsVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}
		public override Task Unload()
		{
			return Task.CompletedTask;
		}
		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			if (searchParameters == null)
				return Array.Empty<AddressBookRecord>();
			// Every record type gets the unchanged parameters. Offset and Count are applied again
			// after merging and sorting by Id. For example, two types returning 10 records each
			// with Offset 5 and Count 10 yield the 6th to 15th of the 20 merged records.
			AddressBookRecord[] res = (await Task.WhenAll(RecordTypes.Select(rt => (rt as SuiteCrmRecordTypeBase).SearchAsync(searchParameters))).ConfigureAwait(false)).SelectMany(rec => rec).OrderBy(rec => rec.Id).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
			return res;
		}
		/// <summary>
		/// Address book records get actions according to their record type's capability flags, call
		/// records always get the two show actions, and any other record gets an empty array. The
		/// show actions carry a pop URL that can be null.
		/// </summary>
		public AddinAction[] GetActions(AddinRecord record)
		{
			List<AddinAction> res = new();
			if (record != null)
			{
				if (record is AddressBookRecord abr)
				{
					if (abr.Type is SuiteCrmRecordTypeBase srtb)
					{
						if (srtb.SupportsShowRecord)
							res.Add(new(record, "ShowRecord", AddinActionKind.Default, this.GetPopUrl(record, false))
							{
								DisplayText = $"Show {srtb.Name}",
								ImageSet = GetImage(srtb.Name)
							});
						if (srtb.SupportsShowRecordInEditMode)
							res.Add(new(record, "ShowRecordInEditMode", AddinActionKind.Default, this.GetPopUrl(record, true))
							{
								DisplayText = $"Show {srtb.Name} in edit mode",
								ImageSet = GetImage(srtb.Name)
							});
						if (srtb.SupportsCreatePhoneActivity)
							res.Add(new(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
							{
								DisplayText = "Create call activity",
								ImageSet = GetImage("Call")
							});
						if (srtb.SupportsCreatePhoneActivityAndShow)
							res.Add(new(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
							{
								DisplayText = "Create and show call activity",
								ImageSet = GetImage("Call")
							});
						if (srtb.SupportsCreatePhoneActivityAndEdit)
							res.Add(new(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null)
							{
								DisplayText = "Create and edit call activity",
								ImageSet = GetImage("Call")
							});
					}
				}
				else if (record is SuiteCrmCallRecord)
				{
					res.Add(new(record, "ShowRecord", AddinActionKind.Default, this.GetPopUrl(record, false))
					{
						DisplayText = "Show call activity",
						ImageSet = GetImage("Call")
					});
					res.Add(new(record, "ShowRecordInEditMode", AddinActionKind.Default, this.GetPopUrl(record, true))
					{
						DisplayText = "Show call activity in edit mode",
						ImageSet = GetImage("Call")
					});
				}
			}
			return res.ToArray();
		}
		public Task DoAction(AddinAction addinAction)
		{
			// Only the show actions are handled here; call-creation actions go through
			// DoActivityAction. Any other action, including a null one, ends in
			// NotSupportedException.
			if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record);
			if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record, true);
			throw new NotSupportedException();
		}
		private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
		{
			if (addinRecord == null)
				throw new ArgumentNullException(nameof(addinRecord));
			string url = this.GetPopUrl(addinRecord, showInEditMode);
			// GetPopUrl returns null for an empty id, an id without a slash, or a failure while
			// building the URL.
			if (url == null)
				throw new System.NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}
		/// <summary>
		/// For id "Contacts/abc" in edit mode, the result is the settings URL with "/" and
		/// "index.php" appended, followed by the query module=Contacts, action=EditView,
		/// record=abc. Any segment after the second is ignored.
		/// </summary>
		private string GetPopUrl(AddinRecord addinRecord, bool editMode)
		{
			try
			{
				if (string.IsNullOrEmpty(addinRecord?.Id))
					return null;
				string[] s = addinRecord.Id.Split('/');
				if (s.Length < 2)
					return null;
				string baseUrl = Settings.Url.AddSuffix("/", StringComparison.OrdinalIgnoreCase).AddSuffix("index.php", StringComparison.OrdinalIgnoreCase);
				var qs = HttpUtility.ParseQueryString("");
				qs["module"] = s[0];
				qs["action"] = editMode ? "EditView" : "DetailView";
				qs["record"] = s[1];
				return baseUrl + "?" + qs.XamarinSafeQueryToString();
			}
			catch (Exception ex)
			{
				// Failures are logged and turned into null, so callers never see the exception.
				Logger.Warning("Failed to build pop url for id '" + addinRecord?.Id + "': " + ex.Message);
				return null;
			}
		}
		public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
		{
			// The activity must be a phone call and the action's record an address book record;
			// anything else throws.
			if (call is not CallActivityObject callActivity || addinAction?.Record is not AddressBookRecord record)
				throw new NotSupportedException();
			if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
				return this.CreatePhoneActivity(record, callActivity, false, false);
			else if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
				return this.CreatePhoneActivity(record, callActivity, true);
			else if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
				return this.CreatePhoneActivity(record, callActivity, true, true);
			throw new NotSupportedException();
		}
		/// <summary>
		/// Builds a SuiteCRM call with status "Held", linked to the record's module and bare id. If
		/// requested, it then opens the new record through ShowRecord.
		/// </summary>
		internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
		{
			var sc = new SuiteCrmCall()
			{
				Description = call.Description,
				DateStart = call.Start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				DurationHours = !call.Completed ? null : (int?)call.Duration.TotalHours,
				DurationMinutes = !call.Completed ? null : (int?)call.Duration.Minutes,
				Direction = call.Direction switch
				{
					CallDirection.Incoming => "Inbound",
					CallDirection.Outgoing => "Outbound",
					_ => call.Direction.ToString(),
				},
				ParentType = record.Type.Id,
				ParentId = record.Id.Substring(record.Id.IndexOf('/') + 1),
				Status = "Held",
			};
			switch (call.Direction)
			{
				case CallDirection.Meeting: sc.Name = "Meeting"; break;
				case CallDirection.Unknown:
				case CallDirection.None: sc.Name = "Call"; break;
				// For example, Incoming gives "Incoming call".
				default: sc.Name = call.Direction + " call"; break;
			}
			var newRecord = await this.Client.CreateRecordAsync(new SuiteCrmRecord() { Type = "Calls", Attributes = JObject.FromObject(sc) }).ConfigureAwait(false);
			// The "Calls/" prefix gives the id the Module/id form that GetPopUrl needs.
			var newCallRecord = new SuiteCrmCallRecord(this, "Calls/" + newRecord.Id);
			if (showAfterCreate)
				await this.ShowRecord(newCallRecord, showInEditMode).ConfigureAwait(false);
			return newCallRecord;
		}
		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			var t = FindAddressBookRecordTypeById(typeId) as SuiteCrmRecordTypeBase;
			// The record is built from an empty JSON object, so all fields take the record type's
			// defaults.
			return t.GetAddressBookRecordFromJson(new JObject());
		}
		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
				throw new ArgumentNullException(nameof(addressBookRecord));
			// Only new records, which have no id yet, can be saved; updates throw.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
				throw new System.NotSupportedException();
			var recType = addressBookRecord.Type as SuiteCrmRecordTypeBase;
			recType.EnsureRequiredFieldsAreSet(addressBookRecord);
			// For contacts with a company name, an account is looked up by exact name (first match
			// only) or created. CompanyName then holds that account's id instead of the name.
			if (recType is SuiteCrmContactRecordType && !string.IsNullOrEmpty(addressBookRecord.CompanyName))
			{
				// find matching account
				Logger.Debug("Searching for account named '" + addressBookRecord.CompanyName + "' to link to new contact...");
				var qs = HttpUtility.ParseQueryString("fields[Accounts]=id,name");
				qs["filter[name][EQ]"] = addressBookRecord.CompanyName;
				qs["page[size]"] = "1";
				qs["page[number]"] = "1";
				var resp = await this.Client.GetRecordsAsync("module/Accounts?" + qs.XamarinSafeQueryToString()).ConfigureAwait(false);
				if (resp?.Data?.Length > 0)
				{
					Logger.Debug("Account found: " + resp.Data[0].Id);
					addressBookRecord.CompanyName = resp.Data[0].Id;
				}
				else
				{
					Logger.Debug("No account found. Creating new one...");
					var newAccount = await this.Client.CreateRecordAsync(new SuiteCrmRecord()
					{
						Type = "Accounts",
						Attributes = new JObject(new JProperty("name", addressBookRecord.CompanyName)),
					}).ConfigureAwait(false);
					Logger.Debug("New account created: " + newAccount.Id);
					addressBookRecord.CompanyName = newAccount.Id;
				}
			}
			var sugarRec = new SuiteCrmRecord()
			{
				Type = recType.Id,
				Attributes = recType.GetJsonFromAddressBookRecord(addressBookRecord),
			};
			sugarRec = await this.Client.CreateRecordAsync(sugarRec).ConfigureAwait(false);
			// The id returned by the create call is copied into the attributes so the rebuilt
			// record carries it.
			sugarRec.Attributes["id"] = sugarRec.Id;
			addressBookRecord = recType.GetAddressBookRecordFromJson(sugarRec.Attributes);
			return addressBookRecord;
		}
		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new System.NotSupportedException();
		}
		public bool SupportsDelta => true;

		public ICursor GetCursor(CursorParameters p)
		{
			return new SuiteCrmCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
		}
		/// <summary>
		/// Maps a module id to its display name: only Prospects differs and is shown as Targets.
		/// GetModuleId below reverses this.
		/// </summary>
		internal static string GetModuleName(string moduleId)
		{
			return moduleId switch
			{
				"Prospects" => "Targets",
				_ => moduleId,
			};
		}
		internal static string GetModuleId(string moduleName)
		{
			return moduleName switch
			{
				"Targets" => "Prospects",
				_ => moduleName,
			};
		}
		/// <summary>
		/// These are display names, so Targets appears here rather than Prospects.
		/// </summary>
		internal static string[] BuiltInModuleNames { get; } = { "Accounts", "Contacts", "Leads", "Targets" };

		internal static ImageSet GetImage(string type)
		{
			return _cachedImages.GetOrAdd(type, key =>
			{
				// The lookup tries resources named "SuiteCrm" plus the key first and falls back to
				// the namespace-named set. The fallback result is cached under the original key
				// too.
				var res = ImageSet.FromResourcesOfCallingAssembly("SuiteCrm" + key);
				if (res?.Images?.Any() != true) res = ImageSet.FromResourcesOfCallingAssembly(typeof(SuiteCrmAddin).Namespace);
				return res;
			});
		}
	}
}
