/*
 * Connects the host CRM framework to one Zoho Creator application. Load reads the stored settings
 * and upgrades them, builds an OAuth client and an authorizing HTTP API client, then fetches the
 * configured form's fields to build the one record type the add-in exposes. Search, cursor, save
 * and action calls all go through that record type, Client and Settings, so Load must finish
 * before any of them. Settings is shared state: the OAuth client writes refreshed tokens back into
 * it, and record URLs are built from its base URL and link names.
 */
using CrmAddin.ZohoCreator.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoCreator
{
    [CrmAddinDescription(
        Author = "GALRIVEX",
        Description = AddinDescription
        )]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = false,
        CanShowActivity = false,
        CanShowRecord = true
        )]
    [CrmAddinModifyFeatureParameters(
        CanAddContact = true,
        CanEditContact = false
        )]
    public sealed class ZohoCreatorAddin : CrmAddinBase, IActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Zoho Creator";
        /// <summary>
        /// Keyed by the image kind passed to GetImage; static, so every add-in instance shares one
        /// loaded set per kind.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override string Description => AddinDescription;

        internal ZohoCreatorSettings Settings { get; private set; } = null!;

        internal IWebServerExtensibility WebServer { get; private set; } = null!;

        internal ZohoCreatorApiClient Client { get; private set; } = null!;

        internal ZohoCreatorRecordType RecordType { get; private set; } = null!;

        public ZohoCreatorAddin(string id, IWebServerExtensibility webServer) : base(id)
        {
            this.WebServer = webServer;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new ZohoCreatorConfig(this);
        }

        public override async Task Load(IKeyValueStorage? storage)
        {
            // Settings must exist before the upgrade reads its Version and before the OAuth client
            // reads the client id, secret and stored tokens.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            var auth = CreateOAuthClient(Settings, WebServer);
            Client = CreateApiClient(auth, Settings.BaseUrl);
            // Each unset value throws a UserFriendlyException before forms and fields are fetched;
            // the checks run in this order, so only the first missing value is reported.
            Client.AccountOwnerName = Settings.AccountOwnerName ?? throw new UserFriendlyException("Account owner name has not been configured.");
            Client.FormLinkName = Settings.FormLinkName ?? throw new UserFriendlyException("Form to use has not been configured.");
            Client.ReportLinkName = Settings.ReportLinkName ?? throw new UserFriendlyException("Report to use has not been configured.");
            Client.AppLinkName = Settings.AppLinkName ?? throw new UserFriendlyException("Application to use has not been configured.");
            // When no form has the configured link name, form stays null and the record type falls
            // back to the name "Record".
            var form = (await Client.GetFormsAsync(Settings.AccountOwnerName, Settings.AppLinkName).ConfigureAwait(false))
                .FirstOrDefault(f => f.LinkName == Settings.FormLinkName);
            var fields = await Client.GetFieldsAsync(Settings.FormLinkName!).ConfigureAwait(false);
            this.RecordType = new ZohoCreatorRecordType(this, form?.DisplayName ?? "Record", fields);
            base.RecordTypes = new ZohoCreatorRecordType[] { this.RecordType };
        }

        internal ZohoCreatorApiClient CreateApiClient(OAuthClient oauth, string baseUrl)
        {
            // AuthorizingHandler wraps the logging handler and attaches a Bearer token from
            // oauth.GetAccessTokenAsync, with oauth.RetryRequired deciding whether a response
            // calls for a retry.
            var client = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), oauth.RetryRequired, oauth.GetAccessTokenAsync, "Bearer"));
            client.BaseAddress = new Uri(baseUrl);
            return new ZohoCreatorApiClient(client);
        }

        internal static OAuthClient CreateOAuthClient(ZohoCreatorSettings settings, IWebServerExtensibility? webServer)
        {
            // The retry predicate returns true only for a 401 Unauthorized response.
            var oauth = new OAuthClient(AddinDescription, GetImage("Addin"), (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                AuthorizationEndpoint = ZohoCreatorOAuth.AuthorizeUri,
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("/zohoauth", UriKind.Relative),
                ResponseMethod = OAuthResponseMethod.Query,
                Scope = string.Join(" ", ZohoCreatorOAuth.Scopes),
                TokenEndpoint = ZohoCreatorOAuth.TokenUri,
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens!), null),
                WebServer = webServer,
                ExtraParameters = new Dictionary<string, string>()
                {
                    ["access_type"] = "offline"
                },
            };
            // Persists tokens whenever they change, but only when settings came from storage; an
            // instance loaded without storage keeps tokens in memory only.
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

        private async Task InitializeSettingsAsync(IKeyValueStorage? storage)
        {
            // Null storage gives default settings, which also means refreshed tokens are never
            // written back.
            if (storage == null)
                Settings = new ZohoCreatorSettings();
            else
                Settings = await ZohoCreatorSettings.LoadAsync(storage).ConfigureAwait(false);
        }
        
        private async Task UpgradeSettingsAsync()
        {
            // A Version below 1 marks settings saved before versioning; for example Version 0 is
            // stamped as 1 and saved, so later loads skip this block.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Picture fields may hold a pending Task&lt;RawImage&gt;; each is awaited and replaced by
        /// the finished image, so callers see images rather than tasks. Fields holding anything
        /// else are left as they are.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // '3' is CrmPictureFieldDescriptor.CrmPictureFieldType
            foreach (var f in abr.Fields.Where(f => f.Descriptor.FieldType == (FieldType)3))
            {
                var v = f.Value;
                if (v is Task<RawImage> tri)
                {
                    var image = await tri.ConfigureAwait(false);
                    f.Value = image;
                }
            }
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters? searchParameters)
        {
            // A null request yields an empty array rather than an exception.
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            var records = await this.RecordType.SearchAsync(searchParameters).ConfigureAwait(false);
            if (searchParameters.WithPictures)
            {
                // Photos of all records are awaited together; the try/catch logs an exception
                // thrown while starting a record's task and substitutes a completed task so the
                // others still run.
                await Task.WhenAll(records.Select(abr =>
                {
                    try { return AwaitPhotosAsync(abr); } catch (Exception ex) { Logger.Exception(ex); return Task.CompletedTask; }
                })).ConfigureAwait(false);
            }
            return records.ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record is AddressBookRecord abr)
            {
                // Records whose type is not a CrmRecordType get no actions.
                if (!(abr.Type is CrmRecordType type))
                    return actions.ToArray();

                if (type.SupportsShowRecord)
                {
                    // The action name must match what DoAction compares against; the URL is null
                    // when the record has no id.
                    actions.Add(new AddinAction(record, nameof(ShowRecord), default(AddinActionKind), GetPopUrl(record))
                    {
                        DisplayText = $"Show {type.Name}",
                        ImageSet = GetImage("Addin")
                    });
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Ordinal comparison; a null action or any other action name ends in
            // NotSupportedException.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);
            throw new NotSupportedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));
            var url = GetPopUrl(addinRecord);
            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string? GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
                return null;
            // The base URL loses a trailing "/api/v2.1/" (any case). With owner "o", app "a",
            // report "r" and id "7", this gives base + "/o/a/record-summary/r/7", while the other
            // branch gives base + "/o/a/#Report:r?ID=7".
            if (Settings.PopToRecordSummary)
                return Settings.BaseUrl.StripSuffix("/api/v2.1/", StringComparison.OrdinalIgnoreCase) + "/" + Settings.AccountOwnerName + "/" + Settings.AppLinkName + "/record-summary/" + Settings.ReportLinkName + "/" + addinRecord.Id;
            return Settings.BaseUrl.StripSuffix("/api/v2.1/", StringComparison.OrdinalIgnoreCase) + "/" + Settings.AccountOwnerName + "/" + Settings.AppLinkName + "/#Report:" + Settings.ReportLinkName + "?ID=" + addinRecord.Id;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // The id must resolve to a CrmRecordType; otherwise type is null and the next call
            // throws a NullReferenceException.
            var type = (FindAddressBookRecordTypeById(typeId) as CrmRecordType)!;
            var json = new JObject();
            return type.GetAddressBookRecordFromJson(json);
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            // Only new records with an empty id can be saved, which fits CanEditContact = false;
            // the type is assumed to be this add-in's record type.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();
            var recType = (addressBookRecord.Type as ZohoCreatorRecordType)!;
            return await recType.AddAsync(addressBookRecord).ConfigureAwait(false);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
			// Deletion is not offered by this add-in.
			throw new NotSupportedException();
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            // Null cursor parameters throw immediately instead of failing later inside the cursor.
            return new ZohoCreatorCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                // Looks up resources named "ZohoCreator" plus the kind, e.g. "ZohoCreatorAddin"
                // for "Addin". A set with no images falls back to the add-in icon, while a null
                // set fails the check and is cached as null.
                var set = ImageSet.FromResourcesOfCallingAssembly($"ZohoCreator{key}");
                if (set?.Images?.Any() == false)
                    set = ImageSet.FromResourcesOfCallingAssembly($"ZohoCreatorAddin");
                return set;
            });
        }
    }
}
