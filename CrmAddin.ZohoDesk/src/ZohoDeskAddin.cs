/*
 * Connects the host's CRM add-in interfaces to Zoho Desk. Load reads the stored settings, resolves
 * the regional accounts server, builds an OAuth client and an authorizing HTTP client, fetches the
 * signed-in agent and then builds a record type per enabled module; later steps read Settings,
 * Client and _me, so that order is required before any other member is used. Search, Save, actions
 * and related-data calls all go through Client and the record types built at load time. Record ids
 * are pipe-separated strings: module first, numeric id second and, when present, a web URL third,
 * which is what opens a record in the browser. Token changes made by the OAuth client are written
 * back into the settings and saved.
 */
using CrmAddin.ZohoDesk.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoDesk
{
	/// <summary>
	/// CanEditContact is false, matching Save, which rejects any record that already has an id.
	/// </summary>
	[CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
	[CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	[CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
	public sealed class ZohoDeskAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, ISearchFeature, IModifyFeature, IRelatedDataFeature
	{
		private const string AddinDescription = "Zoho Desk";

		internal static string[] DefaultModuleNames { get; } = new string[] { "Accounts", "Contacts" };

		/// <summary>
		/// Shared by every instance and keyed by image type name, so each resource set is loaded at
		/// most once per process.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new();
		/// <summary>
		/// Server list fetched on the first GetAccountServerAsync call and reused by every instance
		/// afterwards.
		/// </summary>
		private static JObject? _accountServers;

		private string? _oauthRedirectUri;
		private ZohoDeskAgent? _me;
		private string? _currentAccountServer;

		/// <summary>
		/// Builds the handler chain for API calls: logging wraps the given handler, and the
		/// authorizing handler wraps that, adding a Bearer token from the OAuth client and using
		/// its retry check.
		/// </summary>
		private HttpMessageHandler CreateAuthorizingHttpHandler(HttpClientHandler handler)
			=> new AuthorizingHandler(CreateLoggingHttpHandler(handler),
				OAuth!.RetryRequired,
				OAuth.GetAccessTokenAsync,
				"Bearer");

		internal static ImageSet GetImage(string type)
			=> _cachedImages.GetOrAdd(type, key =>
			{
				var set = ImageSet.FromResourcesOfCallingAssembly($"ZohoDesk{key}");
				// When the type-specific resource set loads but holds no images, the add-in's
				// general image set is used instead.
				return set?.Images?.Any() == false ? ImageSet.FromResourcesOfCallingAssembly($"ZohoDeskAddin") : set!;
			});

		internal static async Task<string> GetAccountServerAsync(string location)
		{
			if (_accountServers == null)
				_accountServers = await ZohoDeskApiClient.GetServersAsync().ConfigureAwait(false);
			// Looks up the location under "locations" in the server list; a missing list, key or
			// value falls back to the default accounts host.
			return (string?)_accountServers?["locations"]?[location] ?? "https://accounts.zoho.com";
		}

		internal string OAuthRedirectUri
		{
			get
			{
				// Uses the first HTTPS base URI the web server exposes plus "/zohoauth" and caches
				// it; First throws if the server offers no HTTPS URI.
				return _oauthRedirectUri ??= new Uri(WebServer!.BaseUris.Select(u => new Uri(u)).First(u => "HTTPS".Equals(u.Scheme, StringComparison.OrdinalIgnoreCase)), "/zohoauth").ToString();
			}
		}

		public bool SupportsDelta => true;

		internal ZohoDeskSettings? Settings { get; private set; }
		internal OAuthClient? OAuth { get; private set; }
		internal IWebServerExtensibility? WebServer { get; private set; }
		internal ZohoDeskApiClient? Client { get; private set; }

		/// <summary>
		/// Only keeps the web server; Load must run before search, actions or saving, since they
		/// rely on Settings, Client and _me.
		/// </summary>
		public ZohoDeskAddin(string id, IWebServerExtensibility server) : base(id)
		{
			WebServer = server;
		}

		internal async Task<OAuthResult> RequestTokens(ZohoDeskSettings settings, string code)
		{
			var accountServer = await GetAccountServerAsync(settings.Location!).ConfigureAwait(false);
			var parameters = new OAuthParams
			{
				RedirectUri = OAuthRedirectUri,
				TokenUri = accountServer + "/oauth/v2/token",
				ClientId = settings.ClientId,
				ClientSecret = settings.ClientSecret,
				GrantType = "authorization_code"
			};
			// Exchanges the authorization code received on the redirect URI for tokens at the
			// region's token endpoint.
			var authParamaters = parameters.CreateExchangeTokenParameters(code);
			var oauthResult = await OAuthProvider.Default.RequestAccessToken(authParamaters, parameters.TokenUri, false, false).ConfigureAwait(false);
			Logger.Trace("Received tokens.");

			return oauthResult;
		}

		internal async Task<OAuthResult> RefreshTokens(ZohoDeskSettings settings)
		{
			var accountServer = await GetAccountServerAsync(settings.Location!).ConfigureAwait(false);
			var parameters = new OAuthParams
			{
				TokenUri = accountServer + "/oauth/v2/token",
				ClientId = settings.ClientId,
				ClientSecret = settings.ClientSecret,
				RedirectUri = OAuthRedirectUri,
			};
			// Rebuilds the token object from the JSON stored in settings only to read its refresh
			// token; Tokens must hold valid JSON or Parse throws.
			var tokenManager = new OAuthResult(null, JObject.Parse(settings.Tokens!));
			return await OAuthProvider.Default.RequestRefreshToken(parameters, tokenManager.RefreshToken!).ConfigureAwait(false);
		}

		public override string Description => AddinDescription;

		public override ICrmConfiguration CreateConfiguration() => new ZohoDeskConfig(this);

		public override async Task Load(IKeyValueStorage? storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await InitializeClientAsync().ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			await InitializeRecordTypesAsync().ConfigureAwait(false);
		}

		private async Task InitializeSettingsAsync(IKeyValueStorage? storage)
		{
			// Without storage a fresh default settings object is used.
			Settings = storage == null ? new ZohoDeskSettings() : await ZohoDeskSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task InitializeClientAsync()
		{
			var accountServer = await GetAccountServerAsync(Settings!.Location!).ConfigureAwait(false);
			_currentAccountServer = accountServer;
			// Stored tokens seed the OAuth client, so an existing sign-in is reused; Parse throws
			// if Tokens is null or not JSON.
			var tokens = new OAuthResult(null, JObject.Parse(Settings.Tokens!));

			OAuth = new OAuthClient(this.GetDescription(), this.GetIcons(), IsRefreshRequiredAsync)
			{
				AuthorizationEndpoint = new Uri(accountServer + "/oauth/v2/authorize"),
				ClientId = Settings.ClientId,
				ClientSecret = Settings.ClientSecret,
				GrantType = "authorization_code",
				ResponseMethod = OAuthResponseMethod.Query,
				TokenEndpoint = new Uri(accountServer + "/oauth/v2/token"),
				Tokens = tokens,
				ExpiresInMilliseconds = false,
				RedirectEndpoint = new Uri("/zohoauth", UriKind.Relative),
				WebServer = WebServer,
			};
			// Every token change, such as a refresh, is copied into settings and saved, so the
			// next Load starts from the newest tokens.
			OAuth.TokensChanged += async (sender, e) =>
			{
				Settings.Tokens = OAuth.Tokens!.Json!.ToString();
				await Settings.Save().ConfigureAwait(false);
			};

			var httpClient = HttpClientFactory.Default.CreateHttpClient(CreateAuthorizingHttpHandler);
			httpClient.BaseAddress = new Uri($"https://desk.{_currentAccountServer!.Substring(_currentAccountServer.IndexOf('.') + 1)}/api/v1/");

			Client = new ZohoDeskApiClient(httpClient);
			// The agent's departments, held in _me, drive the call actions and call logging.
			_me = await Client.GetMyInfoAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Decides whether a failed response should trigger a token refresh: 401 always does, and
		/// 400 does when its JSON body has code "invalid_token". If inspecting the response throws,
		/// for example with no content type or an unparsable body, the error is logged and a
		/// refresh is requested.
		/// </summary>
		private async Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken)
		{
			try
			{
				if (HttpStatusCode.Unauthorized == response.StatusCode)
					return true;

				if (HttpStatusCode.BadRequest == response.StatusCode && response.Content!.Headers!.ContentType!.MediaType == "application/json")
				{
					var jcontent = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
					if ("invalid_token".Equals((string?)jcontent["code"], StringComparison.OrdinalIgnoreCase))
						return true;
				}

				return false;
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				return true;
			}
		}

		/// <summary>
		/// Version 0 settings are just stamped as version 1 and saved; no values change.
		/// </summary>
		private async Task UpgradeSettingsAsync()
		{
			if (Settings!.Version < 1)
			{
				Logger.Info("Upgrading settings");
				Settings.Version = 1;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		private async Task InitializeRecordTypesAsync()
		{
			// One set of related types is shared by all record types built below.
			var relatedTypes = new ZohoDeskRelatedRecordType[]
			{
				new ZohoDeskTicketType(this),
				new ZohoDeskCommentType(this),
				new ZohoDeskProductType(this),
				new ZohoDeskRelatedContactType(this),
			};

			var recordTypes = new List<CrmRecordType>();
			// Only "Accounts" and "Contacts" are recognised, case-insensitively; other names are
			// skipped, and each recognised module costs one field-metadata request.
			foreach (var moduleName in Settings!.EnabledModuleNames)
			{
				if (moduleName.Equals("Accounts", StringComparison.OrdinalIgnoreCase))
				{
					var jfields = await Client!.GetFieldsAsync(moduleName).ConfigureAwait(false);
					recordTypes.Add(new ZohoDeskAccountRecordType(this, relatedTypes, jfields));
				}
				else if (moduleName.Equals("Contacts", StringComparison.OrdinalIgnoreCase))
				{
					var jfields = await Client!.GetFieldsAsync(moduleName).ConfigureAwait(false);
					// Contacts get every related type except the one with id "contacts", so a
					// contact does not list related contacts.
					recordTypes.Add(new ZohoDeskContactRecordType(this, relatedTypes.Where(rt => rt.Id != "contacts").ToArray(), jfields));
				}
			}
			RecordTypes = recordTypes;
		}

		public override Task Unload()
		{
			return Task.CompletedTask;
		}

		public async Task<AddressBookRecord[]> Search(IXRIRIX.Common.Core.SearchParameters searchParameters)
		{
			if (searchParameters == null)
				return Array.Empty<AddressBookRecord>();

			// All record types are searched concurrently and their results merged and sorted by Id
			// before paging, so Offset 10 and Count 5 return the 11th to 15th records across all
			// types.
			var recordResults = await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType)!.SearchAsync(searchParameters))).ConfigureAwait(false);
			var records = recordResults.SelectMany(rec => rec)
				.OrderBy(abr => abr.Id)
				.Skip(searchParameters.Offset)
				.Take(searchParameters.Count);

			if (searchParameters.WithPictures)
			{
				// Photo loading runs concurrently and a failure for one record is logged without
				// failing the search.
				await Task.WhenAll(records.Select(async abr =>
				{
					try
					{
						await AwaitPhotosAsync(abr).ConfigureAwait(false);
					}
					catch (Exception ex)
					{
						Logger.Exception(ex);
					}
				}));
			}
			return records.ToArray();
		}

		/// <summary>
		/// Image fields may hold a pending Task&lt;RawImage&gt;; each is awaited and replaced by
		/// the image itself.
		/// </summary>
		internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
			{
				if (field.Value is Task<RawImage> imgTask)
				{
					var img = await imgTask.ConfigureAwait(false);
					field.Value = img;
				}
			}
		}

		public AddinAction[] GetActions(AddinRecord? record)
		{
			var actions = new List<AddinAction>();
			if (record != null)
			{
				if (record is AddressBookRecord abr)
				{
					var url = GetPopUrl(abr);
					actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, url)
					{
						DisplayText = $"Show {abr.Type!.Name}",
						ImageSet = GetImage(abr.Type!.Name!),
					});

					// Picks the configured department if the agent belongs to it, else the agent's
					// first department with a warning; with no departments, no plain call action
					// is offered.
					var dept = _me!.AssociatedDepartments!.FirstOrDefault(d => d.Id == Settings!.DepartmentIdForAutomaticCallLogs);
					if (dept == null && _me.AssociatedDepartments!.Length > 0)
					{
						Logger.Warning("Automatic call activity action will log against the first department.");
						dept = _me.AssociatedDepartments.First();
					}
					if (dept != null)
					{
						actions.Add(new AddinAction(record, $"CreatePhoneActivity", AddinActionKind.CallAction)
						{
							DisplayText = $"Create Call for {dept.Name} department",
							ImageSet = GetImage("Call"),
						});
					}
					else
					{
						Logger.Warning("Cannot support call activity action because the agent is not associated with any department.");
					}

					// One "create and show" action per department, carrying the department id
					// after a pipe for DoActivityAction to read.
					foreach (var assDep in _me.AssociatedDepartments!)
					{
						actions.Add(new AddinAction(record, $"CreatePhoneActivityAndShow|{assDep.Id}", AddinActionKind.CallAction)
						{
							DisplayText = $"Create and show Call for {assDep.Name} department",
							ImageSet = GetImage("Call"),
						});
					}
				}
				else if (record is ZohoDeskCallRecord zcr)
				{
					var url = GetPopUrl(record);
					actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, url)
					{
						DisplayText = $"Show Call",
						ImageSet = GetImage("Call"),
					});
				}
				else if (record is RelatedDataRecord rdr)
				{
					// Related records get a show action only when their type supports showing.
					if (rdr.Type is CrmRelatedRecordType crmr && crmr.SupportsShow)
					{
						var url = GetPopUrl(rdr);
						actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, url)
						{
							DisplayText = $"Show {rdr.Type.Name}",
							ImageSet = rdr.Icon,
						});
					}
				}
			}
			return actions.ToArray();
		}

		public Task DoAction(AddinAction addinAction)
		{
			// Only ShowRecord is handled; any other action, or a null one, throws
			// NotImplementedException.
			if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
			{
				return ShowRecord(addinAction.Record);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		public static Task ShowRecord(AddinRecord? addinRecord)
		{
			if (addinRecord == null)
				throw new ArgumentNullException(nameof(addinRecord));

			var popUrl = GetPopUrl(addinRecord);
			if (string.IsNullOrEmpty(popUrl))
				throw new NotSupportedException($"Cannot determine pop URL for {addinRecord.GetType().Name} with id {addinRecord.Id}.");

			Platform.Current.OpenUrlInBrowser(popUrl);

			return Task.CompletedTask;
		}

		/// <summary>
		/// Returns the third pipe-separated part of the id, as in "calls|123|&lt;url&gt;"; failing
		/// that, a related-data record whose whole id contains "://" is itself the URL; otherwise
		/// null.
		/// </summary>
		private static string? GetPopUrl(AddinRecord addinRecord)
		{
			var idParts = (addinRecord?.Id ?? "").Split('|');
			if (idParts.Length > 2)
				return idParts[2];

			if (addinRecord is RelatedDataRecord && addinRecord!.Id!.Contains("://"))
				return addinRecord.Id;

			return null;
		}

		public AddressBookRecord CreateEmptyRecord(string typeId)
		{
			// Type ids match case-insensitively.
			var type = RecordTypes.FirstOrDefault(m => m.Id.Equals(typeId, StringComparison.OrdinalIgnoreCase)) as CrmRecordType;
			return type!.GetAddressBookRecordFromJson(null);
		}

		public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
		{
			if (addressBookRecord == null)
				throw new ArgumentNullException(nameof(addressBookRecord));

			// Only new records can be saved; a record with an id is rejected.
			if (!string.IsNullOrEmpty(addressBookRecord.Id))
				throw new NotSupportedException("Updating records is not supported");

			var accountName = addressBookRecord.CompanyName;
			var rt = (CrmRecordType)addressBookRecord.Type!;
			// For a new contact with a company name, the first account found by that name is used,
			// and one is created when none is found.
			if (rt is ZohoDeskContactRecordType && !string.IsNullOrEmpty(accountName))
			{
				Logger.Info($"Searching for account named {accountName} for new contact...");
				var sr = await Client!.AccountsSearchAsync(null, accountName, null, 0, 1).ConfigureAwait(false);
				var id = sr.Data!.Length > 0 ? (string?)sr.Data[0]["id"] : "";
				if (string.IsNullOrEmpty(id))
				{
					Logger.Info($"Creating new account named {accountName} for new contact...");
					var jn = await Client.InsertAsync("accounts", new JObject(new JProperty("accountName", accountName))).ConfigureAwait(false);
					id = (string?)jn["id"];
				}
				Logger.Info($"Using account id of {id} for new contact.");
				// The account id is placed in CompanyName so the JSON built next carries it; the
				// name is put back on the returned record below.
				addressBookRecord.CompanyName = id;
			}

			var jrec = rt.GetJsonFromAddressBookRecord(addressBookRecord);
			// The insert returns the created record's JSON, which is converted back so the result
			// carries the server-assigned id.
			jrec = await Client!.InsertAsync(rt!.Id, jrec).ConfigureAwait(false);

			addressBookRecord = rt.GetAddressBookRecordFromJson(jrec);
			addressBookRecord.CompanyName = accountName;

			return addressBookRecord;
		}

		public Task Delete(AddressBookRecord addressBookRecord)
		{
			throw new NotSupportedException("Deleting records is not supported");
		}

		public ICursor GetCursor(CursorParameters p)
		{
			return new ZohoDeskCursor(this, p);
		}

		public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
		{
			// Accepts "CreatePhoneActivity" and "CreatePhoneActivityAndShow|<departmentId>";
			// anything else throws.
			if (addinAction?.Action?.StartsWith("CreatePhoneActivity", StringComparison.Ordinal) != true)
				throw new NotImplementedException($"Action not supported :{addinAction?.Action}.");

			var callActivity = activity as CallActivityObject ?? throw new ArgumentException("Expected a Call Activity Object.", nameof(activity));
			var abr = addinAction.Record as AddressBookRecord ?? throw new ArgumentException("Expected an Address Book Record.", nameof(addinAction));
			// The record id must look like "contacts|<number>|..."; for "contacts|42|..." the call
			// is logged against contact 42.
			var idParts = abr.Id!.Split('|');
			if (idParts.Length < 2 || !long.TryParse(idParts[1], out var id))
				throw new FormatException("Record id format is incorrect.");
			if (idParts[0] != "contacts")
				throw new NotSupportedException("Only contacts support call activity logging.");

			var actionParts = addinAction.Action.Split('|');
			// An action named "CreatePhoneActivityAndShow|<departmentId>" picks the department;
			// the plain action uses the configured department if the agent belongs to it, otherwise
			// the agent's first department.
			var selectedDepartment = actionParts.Length > 1 ? actionParts[1] : _me!.AssociatedDepartments!.FirstOrDefault(d => d.Id == Settings!.DepartmentIdForAutomaticCallLogs)?.Id;
			// Falls back to the agent's first department; First throws if the agent has none.
			if (string.IsNullOrEmpty(selectedDepartment))
				selectedDepartment = _me!.AssociatedDepartments!.First().Id;

			// Subject is cut to 300 characters and Description to 65535; the "Z" in the start time
			// is written literally, so Start is formatted without time-zone conversion, and
			// Duration keeps whole seconds, so 90.7 s becomes 90.
			var call = new ZohoDeskCall
			{
				Subject = callActivity.Subject.Truncate(300, withEllipsis: true),
				StartTime = callActivity.Start.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture), // IS 8601 Format
				Direction = callActivity.Direction == CallDirection.Outgoing ? "outbound" : "inbound",
				Duration = (int)callActivity.Duration.TotalSeconds,
				Status = callActivity.Completed ? "Completed" : "In Progress",
				Description = callActivity.Description.Truncate(65535, withEllipsis: true),
				ContactId = id,
				DepartmentId = long.Parse(selectedDepartment),
			};
			var result = await Client!.CreateCallAsync(call).ConfigureAwait(false);
			// The web URL is kept as the third id part so GetPopUrl can open the call.
			var record = new ZohoDeskCallRecord(this, $"calls|{result.Id}|{result.WebUrl}");

			// The "AndShow" variants open the new call in the browser before returning it.
			if (addinAction.Action.StartsWith("CreatePhoneActivityAndShow"))
				await ShowRecord(record).ConfigureAwait(false);

			return record;
		}

		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
		{
			try
			{
				var result = new List<AddinRecord>();
				if (!(record is AddressBookRecord abr) || string.IsNullOrEmpty(abr.Id))
					return result.ToArray();

				// Assumes an id with at least two pipe-separated parts, module and record id.
				var idParts = abr.Id.Split('|');
				// Fetches up to offset + limit records, type by type in the given order, stopping
				// once that many are gathered; with offset 5 and limit 10, count is 15, a first
				// type returning 8 leaves 7, and a second returning 12 adds 7 and stops, after
				// which 5 are skipped and 10 returned.
				int count = offset + limit;
				// The foreach cast throws if a supplied type is not a ZohoDeskRelatedRecordType.
				foreach (ZohoDeskRelatedRecordType rdrType in relatedDataTypes)
				{
					var jresults = await Client!.GetRelatedRecordsAsync(idParts[0], idParts[1], rdrType.Id, count).ConfigureAwait(false);
					var rdrecs = jresults.Select(j => rdrType.GetRelatedDataRecordFromJson(j)).ToArray();
					result.AddRange(rdrecs.Take(count));
					count -= rdrecs.Length;
					if (count <= 0)
						break;
				}
				return result.Skip(offset).Take(limit).ToArray();
			}
			catch (Exception ex)
			{
				// Errors are logged and rethrown to the caller.
				Logger.Exception(ex);
				throw;
			}
		}

		/// <summary>
		/// Always returns an empty result after logging a warning.
		/// </summary>
		public Task<AddinRecord[]> GetRelatedDataBySearchParameters(IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
		{
			Logger.Warning("The Zoho Desk addin does not support searching for related data records by email address.");
			return Task.FromResult(Array.Empty<AddinRecord>());
		}
	}
}
