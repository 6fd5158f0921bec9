/*
 * Connects a CRM host to a Kommo account through OAuth-authorized HTTP calls, exposing contacts
 * and companies for search, cursors and a browser "show record" action. Load must run first: it
 * reads and upgrades the settings, builds the OAuth client and the API client from them, and sets
 * which record types are enabled. Search fans out to every enabled record type, merges and pages
 * the results, then swaps the company ids held by contacts for company names. Record ids take the
 * form "type:id", and GetActions and ShowRecord use them to build a detail page URL. Images are
 * cached per type name in a static dictionary that all instances share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Kommo.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Kommo
{
	/// <summary>
	/// Add-in for Kommo.
	/// </summary>
	[CrmAddinDescription(Author = "Sample Author", Description = AddinDescription)]
	[CrmAddinActionFeatureParameters(CanShowRecord = true)]
	public sealed class KommoAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
	{
		private const string AddinDescription = "Kommo";
		/// <summary>
		/// Keyed by image type name; shared across add-in instances, and GetOrAdd in GetImage fills
		/// it once per key.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
		
		/// <summary>
		/// Create instance of the add-in.
		/// </summary>
		public KommoAddin(string id) : base(id)
		{
		}

		/// <summary>
		/// Describes Add-in.
		/// </summary>
		public override string Description => AddinDescription;

		/// <summary>
		/// Add-in configuration.
		/// </summary>
		internal KommoSettings Settings { get; private set; }

		/// <summary>
		/// Client to communicate with server.
		/// </summary>
		internal KommoApiClient Client { get; private set; }

		/// <summary>
		/// Creates configuration.
		/// </summary>
		/// <returns>Built configuration.</returns>
		public override ICrmConfiguration CreateConfiguration() => new KommoConfig(this);

		/// <summary>
		/// Initializes add-in.
		/// </summary>
		/// <param name="storage">Settings storage.</param>
		/// <returns>Task.</returns>
		public override async Task Load(IKeyValueStorage storage)
		{
			// Settings must exist before the upgrade and the client construction below, which both
			// read them.
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);

			OAuthClient oauth = CreateOAuthClient(Settings);
			Client = CreateApiClient(oauth);

			// Names match the plural record type names without regard to case; unknown names map
			// to null and are dropped, so RecordTypes may be empty.
			RecordTypes = Settings.EnabledRecordTypeNames.Select(etn =>
			{
				if (etn.Equals(KommoContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return (CrmRecordType)new KommoContactRecordType(this);
				if (etn.Equals(KommoCompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
					return (CrmRecordType)new KommoCompanyRecordType(this);

				return null;
			}).Where(rt => rt != null);

			// An initial authorized request, awaited so that a failing connection or authorization
			// makes Load throw.
			await Client.GetContactFieldsAsync().ConfigureAwait(false);
		}

		internal KommoApiClient CreateApiClient(OAuthClient oauth)
		{
			// The handler chain is authorization outermost, then logging, then the inner handler;
			// on a response the OAuth retry predicate accepts, the request is retried with a fresh
			// access token.
			HttpClient httpClient = HttpClientFactory
				.Default
				.CreateHttpClient(inner =>
					new AuthorizingHandler(
						CreateLoggingHttpHandler(inner),
						oauth.RetryRequired,
						oauth.GetAccessTokenAsync));

			// "api/" is appended to the base API address so requests can use paths relative to it.
			httpClient.BaseAddress = new Uri(oauth.TokenEndpoint.GetLeftPart(UriPartial.Authority) + "/api/");

			return new KommoApiClient(httpClient);
		}

		/// <summary>
		/// Builds the OAuth client from settings, restoring saved tokens from their JSON form; a
		/// 401 response is the only case that triggers a retry.
		/// </summary>
		internal static OAuthClient CreateOAuthClient(KommoSettings settings)
		{
			var oauth = new OAuthClient(
				AddinDescription,
				GetImage("Addin"),
				(hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
			{
				ClientId = settings.ClientId,
				ClientSecret = settings.ClientSecret,
				GrantType = "authorization_code",
				RedirectEndpoint = new Uri("http://localhost:10080/kommo"),
				TokenEndpoint = new Uri(settings.Url + "/oauth2/access_token"),
				Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(
					null,
					JObject.Parse(settings.OAuthTokens),
					null),
				AlternativeClientAuth = true,
			};

			// Persists refreshed tokens back into settings, but only when the settings are backed
			// by storage; a config-only instance never saves here.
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
		/// Shutdowns addin.
		/// </summary>
		/// <returns>Task.</returns>
		public override Task Unload() => Task.CompletedTask;

		/// <summary>
		/// Looks up the resource named "Kommo" plus the type, for example "KommoContacts", and
		/// falls back to "KommoAddin" when that resource has no images.
		/// </summary>
		internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(
			type,
			key =>
			{
				ImageSet image = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
				if (image?.Images?.Any() != true)
					image = ImageSet.FromResourcesOfCallingAssembly("KommoAddin");
				return image;
			});

		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			Settings = storage == null ? new KommoSettings() : await KommoSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Settings with a Version below 1, such as fresh settings at 0, get Version set to 1 and
		/// are saved; later versions need no change.
		/// </summary>
		private async Task UpgradeSettingsAsync()
		{
			int currentVersion = 1;
			if (currentVersion > Settings.Version)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");

				Settings.Version = currentVersion;
				await Settings.Save().ConfigureAwait(false);
			}
		}

		///<inheritdoc />
		public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
		{
			if (searchParameters == null)
				return Array.Empty<AddressBookRecord>();

			// Each record type runs its own search concurrently; the cast assumes every enabled
			// type derives from KommoRecordType.
			var tasks = RecordTypes.Select(rt =>
				(rt as KommoRecordType).SearchAsync(searchParameters));

			IEnumerable<AddressBookRecord>[] kommoResults =
				await Task.WhenAll(tasks).ConfigureAwait(false);

			// Paging is applied after merging, so each type's results are sorted together by Id
			// before Offset and Count are used; Offset 10 and Count 5 give the 11th to 15th merged
			// records.
			IEnumerable<AddressBookRecord> records = kommoResults
				.SelectMany(rec => rec)
				.OrderBy(rec => rec.Id).Skip(searchParameters.Offset)
				.Take(searchParameters.Count);

			// Making additional requests to server to fetch missing properties.
			IEnumerable<AddressBookField> fx = records
				.Where(r => r.Type is KommoContactRecordType)
				.SelectMany(r => r.GetFields(FieldWellKnownName.CompanyName))
				.Where(f => f.Value is string value && !string.IsNullOrEmpty(value));

			// With companies disabled, company name fields of contacts are cleared rather than
			// looked up.
			bool addCompany = RecordTypes.Any(rt => rt.Id == "companies");
			foreach (AddressBookField f in fx)
				f.Value = addCompany ? Client.GetAsync("companies", (string)f.Value) : null;

			await FinishGettingContactCompanyNamesAsync(records.Where(abr => abr.Type is KommoContactRecordType)).ConfigureAwait(false);

			return records.ToArray();
		}

		/// <summary>
		/// Resolves the company lookup tasks stored in contact fields into the "name" of each
		/// returned company; errors are logged and never propagate to Search.
		/// </summary>
		private static async Task FinishGettingContactCompanyNamesAsync(IEnumerable<AddressBookRecord> contacts)
		{
			try
			{
				IEnumerable<AddressBookField> fields = contacts
					.SelectMany(abr => abr.GetFields(FieldWellKnownName.CompanyName))
					.Where(f => f.Value is Task<JObject>);

				// WhenAll throws when a lookup faults. The failure is handled per field in the loop
				// below, so the other company names are still filled in.
				try
				{
					await Task.WhenAll(fields.Select(f => f.Value as Task<JObject>)).ConfigureAwait(false);
				}
				catch (Exception)
				{
					// Faulted lookups are logged per field below.
				}

				foreach (var f in fields)
				{
					try
					{
						// Result does not block here because every task has already completed. A
						// faulted task throws, and that field is cleared.
						var jo = ((Task<JObject>)f.Value).Result;
						f.Value = (string)jo["name"];
					}
					catch (Exception ex)
					{
						Logger.Error($"Cannot get company name of a contact: {ex}.");
						f.Value = null;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error($"Cannot get company names of contacts: {ex}.");
			}
		}

		/// <inheritdoc />
		public AddinAction[] GetActions(AddinRecord record)
		{
			List<AddinAction> actions = new List<AddinAction>();
			if (record == null)
				return actions.ToArray();
			// Only address book records with a CRM record type get an action; all others get an
			// empty array.
			if (!(record is AddressBookRecord addressBookRecord))
				return actions.ToArray();
			if (!(addressBookRecord.Type is CrmRecordType type))
				return actions.ToArray();

			// The URL may be null when the record id lacks a "type:id" form; ShowRecord then
			// throws when the action is run.
			actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
			{
				DisplayText = "Show " + type.Name,
				ImageSet = GetImage(type.Name)
			});
			return actions.ToArray();
		}

		/// <inheritdoc />
		public Task DoAction(AddinAction addinAction)
		{
			// Only "ShowRecord" is handled; any other action, or a null action, throws
			// NotImplementedException.
			if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
				return ShowRecord(addinAction.Record);
			throw new NotImplementedException();
		}

		private Task ShowRecord(AddinRecord addinRecord)
		{
			if (addinRecord == null)
				throw new ArgumentNullException(nameof(addinRecord));
			var url = GetPopUrl(addinRecord);
			if (url == null)
				throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
			IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}

		private string GetPopUrl(AddinRecord addinRecord)
		{
			// An id "contacts:42" gives Settings.Url + "/contacts/detail/42"; ids with no colon
			// give null.
			var parts = addinRecord.Id?.Split(':');
			if ((parts?.Length ?? 0) < 2)
				return null;

			var url = Settings.Url + "/" + parts[0] + "/detail/" + parts[1];
			return url;
		}

		internal static string[] SupportedRecordTypeNames { get; } = { KommoContactRecordType.PluralName, KommoCompanyRecordType.PluralName };

		/// <inheritdoc />
		public ICursor GetCursor(CursorParameters p)
		{
			if (p == null)
				throw new ArgumentNullException(nameof(p));
			// The cursor receives the add-in itself, so it shares Settings and Client.
			return new KommoCursor(this, p);
		}

		/// <inheritdoc />
		public bool SupportsDelta => false;
	}
}
