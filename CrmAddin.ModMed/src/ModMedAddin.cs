/*
 * Connects the CRM host to a remote patient API. Load reads the stored settings, bumps their
 * version and builds an HTTP client whose authorizing handler asks GetToken for a bearer token and
 * IsRefreshRequiredAsync whether a new one is needed. Tokens from a password grant are cached in
 * the tokens field and saved into the settings, so CreateClient can reuse them on a later load.
 * Search, GetActions, DoAction and GetRelatedData serve the host's feature interfaces, and show
 * actions open a browser at a URL built from a configured template and the record id. Load must
 * run first, because the other members read Settings, Client and RecordTypes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ModMed.Api;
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
using IXRIRIX.Common.Platform;

namespace CrmAddin.ModMed
{
	[CrmAddinDescription(Author = "JD", Description = "ModMed")]
	[CrmAddinActionFeatureParameters(CanShowRecord = true, CanShowActivity = false, CanCreateActivity = false)]
	public sealed class ModMedAddin: CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature, IRelatedDataFeature
	{
		private const string AddinDescription = "ModMed";
		internal ModMedApiClient Client;
		internal OAuthResult tokens;
		private bool refreshTokenNeeded;
		/// <summary>
		/// Static, so all instances share these image sets for the life of the process, keyed by
		/// record type name.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

		internal static ImageSet GetImage(string type)
		{
			// Looks for a resource named from the description plus the type and falls back to the
			// generic resource when that lookup returns null; under contention GetOrAdd may run
			// the factory more than once, but only one result is stored.
			return _cachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key) ?? ImageSet.FromResourcesOfCallingAssembly("ModMedAddin"));

		}

		public override string Description => AddinDescription;
		internal ModMedSettings Settings { get; private set; }

		public ModMedAddin(string id) : base(id) { }

		public override ICrmConfiguration CreateConfiguration() => new ModMedConfig(this);

		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
			await UpgradeSettingsAsync().ConfigureAwait(false);
			CreateClient();
			RecordTypes = new[] { new PatientRecordType(this) };
			// Requests a single patient row so the token flow and the API are exercised during
			// load; the result is discarded.
			await Client.ListAsync("Patient", 1, 1, default(DateTime)).ConfigureAwait(false);
		}

		/// <summary>
		/// The authorizing handler calls this. It returns the cached access token unless there is
		/// none or the last response set refreshTokenNeeded. Otherwise it posts a password grant
		/// with the API key header, replaces tokens, saves their JSON when the settings have
		/// storage, and returns the new token. The flag is not cleared here; the next response
		/// clears it through IsRefreshRequiredAsync.
		/// </summary>
		public async Task<string> GetToken(CancellationToken cancellationToken)
		{
			//add x-api-key header
			var headers = new Dictionary<string, string>() { { "x-api-key", Settings.APIKey } };
			// if token is expired, refresh token
			if (!string.IsNullOrEmpty(tokens?.AccessToken) && !refreshTokenNeeded)
			{
				return tokens.AccessToken;
			}
			JObject json = null;
			using (HttpClient client = HttpClientFactory.Default.CreateHttpClient())
			{
				Logger.Debug("GetToken " + Settings.OauthGrantUrl);
				json = await client.PostContentForResultAs<JObject>(Settings.OauthGrantUrl, new FormUrlEncodedContent(new Dictionary<string, string> {
					{"grant_type", "password"},
				{"username", Settings.Username },
				{"password",  Settings.Password}
				}), headers).ConfigureAwait(false);
			}
			Logger.Debug("GetToken result received");
			tokens = new OAuthResult(null, json);
			if (Settings.Storage != null)
			{
				Settings.Tokens = tokens?.Json?.ToString();
				await Settings.Save().ConfigureAwait(false);
			}

			return tokens.AccessToken;
		}

		private void CreateClient()
		{
			// Restores tokens saved by an earlier GetToken, so after a restart no grant request is
			// made until a response demands a refresh.
			if (Settings.Tokens != null)
			{
				tokens = new OAuthResult(null, JObject.Parse(Settings.Tokens));
			}
			// The authorizing handler wraps the logging handler, which wraps the inner handler, so
			// requests are logged after the bearer header is added.
			var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(
				CreateLoggingHttpHandler(inner), IsRefreshRequiredAsync, GetToken, "Bearer"));
			Client = new ModMedApiClient(httpClient, Settings.BaseApiUrl, Settings.APIKey);
		}
		/// <summary>
		/// Sets the shared flag from every response: 401 or 403 set it, any other status clears it.
		/// GetToken therefore fetches a fresh token only after an authorization failure.
		/// </summary>
		internal Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancel)
		{
			if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
				refreshTokenNeeded = true;
			else
				refreshTokenNeeded = false;
			return Task.FromResult(refreshTokenNeeded);
		}


		private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
			Settings = storage == null ? new ModMedSettings() : await ModMedSettings.LoadAsync(storage).ConfigureAwait(false);
		}

		private async Task UpgradeSettingsAsync()
		{
			// The upgrade only raises the version number and saves it; no setting value is
			// changed.
			if (Settings.Version < ModMedSettings.CurrentVersion)
			{
				Logger.Info("Settings need to be upgraded, this may take a few seconds...");

				Settings.Version = ModMedSettings.CurrentVersion;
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

			// Record types are searched in parallel and their results are joined in record type
			// order. Offset and Count are applied to the joined list, so each type must return
			// enough rows to fill that page.
			return (await Task.WhenAll(RecordTypes.Select(x => ((CrmRecordType)x).SearchAsync(searchParameters))).ConfigureAwait(false))
				.SelectMany(x => x)
				.Skip(searchParameters.Offset)
				.Take(searchParameters.Count)
				.ToArray();
		}
		public AddinAction[] GetActions(AddinRecord record)
		{
			var actions = new List<AddinAction>();

			if (record != null)
			{
				// AddressBookRecord
				if (record is AddressBookRecord)
				{
					// A record whose type is not a CrmRecordType gets no actions.
					if (((AddressBookRecord)record).Type is not CrmRecordType typ)
					{
						return actions.ToArray();
					}
					if (typ.SupportsShowRecord)
						actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
						{
							DisplayText = $"Show {typ.Name}",
							
							ImageSet = GetImage(typ.Name)
						});
				}
				//ModMed RelatedDataRecord
				else
				{
					//RelatedDataRecord in ModMed is an appointment
					if (record is RelatedDataRecord rec)
					{
						// A related record gets a show action only when its type allows it, and
						// the icon comes from the record itself.
						if (rec.Type is ModMedRelatedDataType typ1 && typ1.SupportsShow)
						{
							actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = $"Show {typ1.Name}",  ImageSet = rec.Icon });
						}
					}
				}
			}
			return actions.ToArray();
		}
		public Task DoAction(AddinAction addinAction)
		{
			// A null action or any other action name falls through to the throw.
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
				throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);

			Platform.Current.OpenUrlInBrowser(url);
			return Task.CompletedTask;
		}
		/// <summary>
		/// Ids are split on '/', and the second segment fills the {0} placeholder of the template,
		/// e.g. id "Patient/123" with template ".../chart/{0}" gives ".../chart/123". An id with no
		/// slash makes the index throw. Records that are neither address book nor related data get
		/// null.
		/// </summary>
		private string GetPopUrl(AddinRecord addinRecord)
		{
			if (string.IsNullOrEmpty(addinRecord.Id) || string.IsNullOrEmpty(Settings.PopUrl))
				return null;

			string remoteAppId = (addinRecord.Id.Split('/')[1]);
			//patient
			if (addinRecord is AddressBookRecord rec)
			{
				return string.Format(Settings.PopUrl, remoteAppId);
			}
			//appt
			if (addinRecord is RelatedDataRecord)
			{
				// Like PopUrl, an empty ApptPopUrl yields no url.
				if (string.IsNullOrEmpty(Settings.ApptPopUrl))
					return null;
				return string.Format(Settings.ApptPopUrl, remoteAppId);
			}
			return null;
		}

		public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
		{
			var relatedData= new List<RelatedDataRecord>();
			//date 12 months before today
            DateTime startDate = DateTime.Now.AddMonths(-12);
            var cleanedPatientId = record.Id.Split('/')[1];
			// Each element of relatedDataTypes must be this type, or the foreach cast throws.
			// Types are queried in order, and each adds entries only up to offset+limit in total.
			// For example, with offset 5 and limit 10, a first type returning 12 entries adds all
			// 12, the second adds at most 3, and the loop stops at 15 before the page is skipped
			// and taken.
			foreach (ModMedRelatedDataType rdrType in relatedDataTypes)
			{
                var resultArray = await Client.GetRelatedDataAsync(rdrType.Id, startDate, cleanedPatientId).ConfigureAwait(false);
                var entryArray = resultArray["entry"] as JArray ?? new JArray();
                relatedData.AddRange(entryArray.Take(offset + limit - relatedData.Count).Select(json => rdrType.GetRelatedDataRecordFromJson(json["resource"] as JObject)));
                if (relatedData.Count >= offset + limit)
                    break;
            }
            return relatedData.Skip(offset).Take(limit).ToArray();
        }

		/// <summary>
		/// Parameter-based related search is not served here and always yields an empty array.
		/// </summary>
		public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes) => Task.FromResult(Array.Empty<AddinRecord>());

		public bool SupportsDelta => true;

		/// <summary>
		/// Null parameters throw before any cursor is built.
		/// </summary>
		public ICursor GetCursor(CursorParameters p) => new ModMedCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

	}
}
