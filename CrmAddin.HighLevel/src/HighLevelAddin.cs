/*
 * Connects a CRM add-in to a remote contacts service. Load reads and upgrades stored settings,
 * builds an OAuth client whose refreshed tokens are written back into those settings, and wraps it
 * in an authorizing REST client that every later call uses. Search, actions, phone-activity
 * creation, contact creation and related-data lookups all go through that client. Record ids have
 * the form "location/contact", so most methods split them at the first slash before building
 * request paths or browser links.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.HighLevel.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.HighLevel
{
    [CrmAddinDescription(Author = "NN", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class HighLevelAddin :
        CrmAddinBase,
        IActionFeature,
        IActivityActionFeature,
        ICursorFeature,
        IModifyFeature,
        ISearchFeature,
        IRelatedDataFeature
    {
        private const string AddinDescription = "HighLevel";

        /// <summary>
        /// Set once in Load and null before it, so every feature method assumes Load has completed.
        /// </summary>
        internal HighLevelRestClientV2 Client { get; private set; }

        /// <summary>
        /// Shared by all add-in instances and keyed by image type, so each resource set is loaded
        /// only once per process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Looks up resources named after the add-in description followed by the type. If that set
        /// loads but holds no images, the add-in's default resource set is used instead.
        /// </summary>
        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type, key =>
            {
                var images = ImageSet.FromResourcesOfCallingAssembly(string.Concat(AddinDescription, key));
                return images?.Images?.Any() == false ? ImageSet.FromResourcesOfCallingAssembly("HighLevelAddin") : images;
            });

        public override string Description => AddinDescription;

        internal IWebServerExtensibility WebServer { get; }
        internal HighLevelSettings Settings { get; private set; }

        public HighLevelAddin(string id, IWebServerExtensibility webserver) : base(id) => WebServer = webserver;

        public override ICrmConfiguration CreateConfiguration() => new HighLevelConfig(this);

        /// <summary>
        /// The order matters: settings must exist before the OAuth client reads saved tokens from
        /// them, and the client must exist before the final request.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
            await UpgradeSettingsAsync().ConfigureAwait(continueOnCapturedContext: false);

            RecordTypes = new[]
            {
                new ContactRecordType(this)
            };

            var oauth = CreateOAuthClient(Settings);
            Client = InitializeClientV2(oauth);

            // The result is discarded. This one-item listing of the last day's contacts only
            // pushes a request through the authorizing client, so an authorization or connection
            // failure is thrown from Load.
            await Client.ListContacts(Settings.LocationId, 1, 1, DateTime.Now.AddDays(-1)).ConfigureAwait(false);
        }

        internal HighLevelRestClientV2 InitializeClientV2(OAuthClient oauth)
        {
            // The handler chain puts authorization outside logging. Each request gets a bearer
            // token from the OAuth client and is retried when the OAuth retry check says so.
            var alternativeHttpClient = HttpClientFactory.Default.CreateHttpClient(
                inner => new AuthorizingHandler(
                    CreateLoggingHttpHandler(inner),
                    oauth.RetryRequired,
                    oauth.GetAccessTokenAsync,
                    "Bearer"));

            // Relative request paths resolve against this base, and the version header is sent on
            // every request.
            alternativeHttpClient.BaseAddress = new Uri("https://services.leadconnectorhq.com/");
            alternativeHttpClient.DefaultRequestHeaders.Add("Version", "2021-07-28");

            return new HighLevelRestClientV2(alternativeHttpClient);
        }

        internal OAuthClient CreateOAuthClient(HighLevelSettings settings)
        {
            var oauth = new OAuthClient(
                AddinDescription,
                GetImage("Addin"),
                (hrm, t) =>
                {
                    // Only a 401 response asks the OAuth client to retry with fresh tokens. Any
                    // other status is passed through unchanged.
                    return Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized);
                })
            {
                AuthorizationEndpoint = new Uri("https://marketplace.leadconnectorhq.com/oauth/chooselocation"),
                ClientId = HighLevelSettings.ClientId,
                ClientSecret = HighLevelSettings.ClientSecret,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("https://localhost:10443/GoHL", UriKind.Absolute),
                ResponseMethod = OAuthResponseMethod.LocalServer,
                Scope = "contacts.readonly contacts.write locations.readonly",
                TokenEndpoint = new Uri("https://services.leadconnectorhq.com/oauth/token"),
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens), null),
                WebServer = WebServer,
                AlternativeClientAuth = true,
                PromptMode = string.Empty
            };

            // Copies the new token JSON, plus the company, location, user and user-type values
            // carried in it, back into the settings. Save runs only when the settings are backed
            // by storage; settings created without storage stay in memory.
            oauth.TokensChanged += (sender, e) =>
            {
                settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
                settings.CompanyId = (string)oauth.Tokens?.Json["companyId"];
                settings.LocationId = (string)oauth.Tokens?.Json["locationId"];
                settings.UserId = (string)oauth.Tokens?.Json["userId"];
                settings.UserType = (string)oauth.Tokens?.Json["userType"];

                if (settings.Storage != null)
                    settings.Save();
            };
            return oauth;
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage, default settings are used, so tokens and ids from a sign-in are not
            // persisted.
            if (storage == null)
                Settings = new HighLevelSettings();
            else Settings = await HighLevelSettings.LoadAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
        }

        private const int CurrentSettingsVersion = 1;

        private async Task UpgradeSettingsAsync()
        {
            // Only settings with a stored version below the current one are rewritten. At version
            // 1, the upgrade just records the new version and saves.
            if (CurrentSettingsVersion <= Settings.Version)
                return;
            Logger.Info($"Settings need to be upgraded, this may take a few seconds...");
            Settings.Version = CurrentSettingsVersion;
            await Settings.Save().ConfigureAwait(continueOnCapturedContext: false);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            // Every record type is searched concurrently, and the results are flattened in
            // record-type order. Paging is then applied to the combined list: with Offset 5 and
            // Count 10, items 6 to 15 of the merged results are returned.
            return (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(continueOnCapturedContext: false)).SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            // Contacts offer the show and phone-activity actions their record type enables. Note
            // records offer only a show action, and any other record gets no actions.
            switch (record)
            {
                case AddressBookRecord abr when abr.Type is CrmRecordType crt:
                    if (crt.SupportsShowRecord)
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = $"Show {crt.Name}", ImageSet = GetImage(crt.Name) });
                    if (crt.SupportsShowRecordInEditMode)
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = $"Show {crt.Name} in edit mode", ImageSet = GetImage(crt.Name) });
                    if (crt.SupportsCreatePhoneActivity)
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = $"Create phone activity", ImageSet = GetImage("Call") });
                    if (crt.SupportsCreatePhoneActivityAndShow)
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction) { DisplayText = $"Create and show phone activity", ImageSet = GetImage("Call") });
                    if (crt.SupportsCreatePhoneActivityAndEdit)
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction) { DisplayText = $"Create and edit phone activity", ImageSet = GetImage("Call") });
                    break;

                case ContactRecordNotes crn:
                    actions.Add(new AddinAction(crn, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show phone activity", ImageSet = GetImage("Call") });
                    break;
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Action names are matched ordinally. Any other name, or a null action, ends in
            // NotImplementedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record, true);
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));
            // The link is opened in the platform browser whether or not edit mode was asked for.
            var url = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord is null)
            {
                Logger.Warning($"Cannot build pop url for null record.");
                return null;
            }
            // A record without an id has no link to build, so null is returned without a warning.
            if (addinRecord?.Id is null)
                return null;
            // For an id such as "L1/C9", locationId is "L1" and id is "C9".
            var id = addinRecord.Id.Substring(addinRecord.Id.IndexOf('/') + 1);
            var locationId = addinRecord.Id.Substring(0, addinRecord.Id.IndexOf('/'));
            switch (addinRecord)
            {
                case AddressBookRecord _:
                    return $"https://app.gohighlevel.com/v2/location/{locationId}/contacts/detail/{id}";
                case ContactRecordNotes _:
                    return $"https://app.gohighlevel.com/v2/location/{locationId}/contacts/detail/{id}?view=note";
                // Related-data links append the type's own pop path to the contact detail link.
                case RelatedDataRecord rdr when rdr.Type is HighLevelRelatedDataType hrdt:
                    return $"https://app.gohighlevel.com/v2/location/{locationId}/contacts/detail/{id}{hrdt.PopPath}";
                default:
                    Logger.Warning($"Cannot build pop url for unsupported record type '{addinRecord.GetType().Name}'.");
                    return null;
            }
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Only call activities on contact records can create activities. Every other
            // combination is rejected before the action name is checked.
            if (!(call is CallActivityObject callActivity) ||
                !(addinAction?.Record is AddressBookRecord record))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
                return await CreatePhoneActivity(record, callActivity).ConfigureAwait(false);
            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
                return await CreatePhoneActivity(record, callActivity, showAfterCreate: true).ConfigureAwait(false);
            if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
                return await CreatePhoneActivity(record, callActivity, showAfterCreate: true, showInEditMode: true).ConfigureAwait(false);

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            // Only the contact part after the slash goes into the notes path, but the returned
            // note keeps the full contact id.
            var id = record.Id.Substring(record.Id.IndexOf('/') + 1);

            var o = new
            {
                body = call.Description
            };
            // The call description becomes the note body. The note record is built from the "id"
            // in the response.
            var createActivityJson = await Client.CreateObject($"https://services.leadconnectorhq.com/contacts/{id}/notes/", JObject.FromObject(o)).ConfigureAwait(false);
            var newContactNotes = new ContactRecordNotes(this, (string)createActivityJson["id"], record.Id);

            if (showAfterCreate)
            {
                await ShowRecord(newContactNotes).ConfigureAwait(continueOnCapturedContext: false);
            }

            return newContactNotes;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var type = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            // An empty JSON object gives a record with no id, which is the form Save accepts for
            // creation.
            return type.GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord is null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            // Only new records can be saved. Records that already have an id are rejected, so
            // existing contacts are never updated here.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = addressBookRecord.Type as CrmRecordType;

            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            // The location from the signed-in session is added so the contact is created under
            // that location.
            json["locationId"] = Settings.LocationId;
            var jsonSaved = await Client.CreateObject("https://services.leadconnectorhq.com/contacts", JObject.FromObject(json)).ConfigureAwait(false);

            // The record is rebuilt from the response's "contact" object, so the returned record
            // carries the id and fields assigned by the server.
            addressBookRecord = recType.GetAddressBookRecordFromJson((JObject)jsonSaved["contact"]);

            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => true;

        /// <summary>
        /// A null parameter set throws here instead of inside the cursor.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new HighLevelCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var list = new List<RelatedDataRecord>();
            // Each type's path template has ":id" replaced by the contact part of the record id.
            var id = record.Id.Substring(record.Id.IndexOf('/') + 1);

            foreach (var rdrType in relatedDataTypes.Cast<HighLevelRelatedDataType>())
            {
                var resultJson = await Client.Get($"https://services.leadconnectorhq.com/contacts/{rdrType.Id.Replace(":id", id)}", true).ConfigureAwait(false);
                var d = rdrType.Name.ToLower();
                // The response array is read under the lower-cased type name, except that
                // appointments are read from "events".
                if (d == "appointments") d = "events"; // Special Fallback
                // Only enough items to reach offset + limit are taken, and later types are skipped
                // once that many are gathered. For offset 2 and limit 3: a first type with 4 items
                // fills 4, a second adds 1, and the loop stops; Skip and Take then return items 3
                // to 5.
                list.AddRange(((JArray)(resultJson[d]))
                    .Take(offset + limit - list.Count)
                    .Select(json => rdrType.GetRelatedDataRecordFromJson((JObject)json)));
                if (list.Count >= offset + limit)
                    break;
            }

            return list.Skip(offset).Take(limit).ToArray();
        }

        /// <summary>
        /// Search-based related data is not supported, so this always returns an empty array.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes) => Task.FromResult(Array.Empty<AddinRecord>());
    }
}
