/*
 * Connects the CRM add-in host to the Business Central REST API. Load must run first: it reads and
 * upgrades the settings, builds a single HTTP client for one of three authentication modes, and
 * picks the enabled record types, and every later call depends on Settings, Client and RecordTypes
 * being set by it. Search and related-data queries run once per record type or related type,
 * concurrently, and the results are merged before offset and limit are applied. Record ids are
 * slash-separated strings whose first segment names the entity set; that segment drives both the
 * browser URL used to show a record and the filter used for related data. Saving can only create
 * new records.
 */
using CrmAddin.BusinessCentral.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace CrmAddin.BusinessCentral
{
	[CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
	public sealed class BusinessCentralAddin : CrmAddinBase, IActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
	{
        private const string AddinDescription = "Microsoft Business Central";

        /// <summary>
        /// Images are cached per type key in the static dictionary. When no resource exists for
        /// "BusinessCentral" plus the key, the generic add-in image is used instead, and that
        /// fallback is cached under the requested key. ConcurrentDictionary.GetOrAdd may run the
        /// factory more than once under contention, but only one result is kept.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var image = ImageSet.FromResourcesOfCallingAssembly("BusinessCentral" + key);
                if (image?.Images?.Any() != true)
                {
                    image = ImageSet.FromResourcesOfCallingAssembly("BusinessCentralAddin");
                }
                return image;
            });
        }

        public override string Description => AddinDescription;

        internal BusinessCentralSettings Settings { get; private set; }
        internal IWebServerExtensibility WebServer { get; private set; }
        internal BusinessCentralClient Client { get; private set; }

        /// <summary>
        /// The web server is only kept here; it is handed to the OAuth client when Load picks the
        /// OAuth mode.
        /// </summary>
        public BusinessCentralAddin(string id, IWebServerExtensibility webServer) : base(id)
        {
            this.WebServer = webServer;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new BusinessCentralConfig(this);
        }

        /// <summary>
        /// Settings must exist before the client is built, so initialization and upgrade are
        /// awaited first. The mode is chosen in this order: OnPremiseAuth gives Basic
        /// authentication; otherwise MSALAuth gives a client with logging only; otherwise an OAuth
        /// bearer client is built.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Initialize HTTP client
            if (!Settings.OnPremiseAuth)
            {
                if (Settings.MSALAuth)
                    Client = CreateMSALApiClient(Settings);
                else
                {
                    var oauth = CreateOAuthClient(Settings, WebServer);
                    Client = CreateOAuthApiClient(oauth, Settings);
                }
            }
            else
            {
                Client = CreateOnPremiseApiClient(Settings);
            }

            // Get support addin record types
            var types = Settings.EnabledRecordTypeNames
                .Select<string, CrmRecordType>(etn =>
                {
                    // Names are matched case-insensitively against each record type's plural name.
                    // Unknown names map to null and are filtered out, so a typo in the settings
                    // just drops that type.
                    if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new ContactRecordType(this);
                    if (etn.Equals(CustomerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new CustomerRecordType(this);
                    if (etn.Equals(VendorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new VendorRecordType(this);
                    return null;
                })
                .Where(rt => rt != null);
            RecordTypes = types;

            // Send a first request to the API
            Client.GetResponse("companies("+Settings.CompanyId+")/customers", 1, 1).ConfigureAwait(false);
        }

        /// <summary>
        /// The handler chain only adds logging and no authorization header. All three client
        /// factories set BaseAddress from BaseApiUrl, so the relative paths passed to Client
        /// resolve against it.
        /// </summary>
        internal BusinessCentralClient CreateMSALApiClient(BusinessCentralSettings settings)
        {
            HttpClient client = null;
            client = HttpClientFactory.Default.CreateHttpClient(handler =>
                CreateLoggingHttpHandler(handler));
            client.BaseAddress = new Uri(settings.BaseApiUrl);

            // Create client object
            return new BusinessCentralClient(client, settings);
        }

        internal BusinessCentralClient CreateOAuthApiClient(OAuthClient oauth, BusinessCentralSettings settings)
        {
            HttpClient client = null;
            // The logging handler sits inside the authorizing handler, so requests are logged
            // after the bearer token has been attached. A response that OAuthClient.RetryRequired
            // flags as needing a retry lets the handler fetch a token again.
            client = HttpClientFactory.Default.CreateHttpClient(inner =>
                new AuthorizingHandler(CreateLoggingHttpHandler(inner), oauth.RetryRequired, oauth.GetAccessTokenAsync, "Bearer"));
            client.BaseAddress = new Uri(settings.BaseApiUrl);

            // Create client object
            return new BusinessCentralClient(client, settings);
        }

        internal BusinessCentralClient CreateOnPremiseApiClient(BusinessCentralSettings settings)
        {
            HttpClient client = null;
            client = HttpClientFactory.Default.CreateHttpClient(inner =>
            {
                var loggingHandler = CreateLoggingHttpHandler(inner);
                // The retry predicate always returns false, so an unauthorized response is never
                // retried. The credential is rebuilt on every request as Base64 of UTF-8
                // "Username:AccessKey", sent with the Basic scheme.
                return new AuthorizingHandler(loggingHandler,
                    (resp, cancellationToken) => Task.FromResult(false),
                    cancellationToken =>
                    {
                        var token = Convert.ToBase64String(Encoding.UTF8.GetBytes(settings.Username + ":" + settings.AccessKey));
                        return Task.FromResult(token);
                    }, "Basic");
            });
            client.BaseAddress = new Uri(settings.BaseApiUrl);

            // Create client object
            return new BusinessCentralClient(client, settings);
        }

        /// <summary>
        /// A 401 Unauthorized response is what marks a request for token renewal. Saved tokens are
        /// restored from the JSON string in settings; an empty string leaves Tokens null.
        /// </summary>
        internal static OAuthClient CreateOAuthClient(BusinessCentralSettings settings, IWebServerExtensibility webServer)
        {
            // Create OAuth client
            var oauth = new OAuthClient(AddinDescription, GetImage("Addin"),
                (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                // Business Central specific OAuth configuration
                AuthorizationEndpoint = new Uri(settings.AuthorisationUrl),
                ClientId = settings.BusinessCentralAppId,
                ClientSecret = settings.BusinessCentralAppSecret,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("https://www.localhost:10443/DynamicsBusinessCentral", UriKind.Absolute),
                TokenEndpoint = new Uri(settings.TokenUrl),
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens)
                    ? null
                    : new OAuthResult(null, JObject.Parse(settings.OAuthTokens), null),
                WebServer = webServer,
				ExtraParameters = new[]{
					new KeyValuePair<string, string>("resource","https://api.businesscentral.dynamics.com")
				},
				PromptMode = ""
            };

            // Watch for changes in access token, refresh token or expiry
            // and store the new values in settings
            oauth.TokensChanged += (sender, e) =>
            {
                // A null Tokens or Json stores null, which clears the saved tokens.
                settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
                // Only store settings if this is an update
                // otherwise it will be stored during initial load
                // which might not complete on time for the corresponding
                // outlook configuration dialog
                if (settings.Storage != null)
                {
                    settings.Save();
                }
            };
            return oauth;
        }

        /// <summary>
        /// With no storage, a default settings object is used and nothing is loaded.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new BusinessCentralSettings();
            }
            else
            {
                Settings = await BusinessCentralSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Settings whose Version is below 1 are raised to 1 and saved once. Settings at version 1
        /// or higher are left untouched and nothing is written.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            const int currentSettingsVersion = 1;
            if (currentSettingsVersion > Settings.Version)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");

                // Done upgrading, remember that we upgraded the settings
                Settings.Version = currentSettingsVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Dynamically performs search by requesting data from Business Central API.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null parameter returns an empty array rather than throwing.
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // Task.WhenAll keeps the order of RecordTypes, so results are concatenated type by
            // type before paging. For example, with Offset 10 and Count 5, and the first type
            // returning 8 records and the second 12, the result is items 2 to 6 of the second
            // type.
            var records = (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters)))
                    .ConfigureAwait(false)).SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            return records.ToArray();
        }

        /// <summary>
        /// A single "Show" action is produced, and only for an address-book record whose type is a
        /// CrmRecordType with SupportsShowRecord. Every other record gets an empty array. The URL
        /// is computed now and may be null for an unknown entity.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord addressBookRecord)
                {
                    if (!(addressBookRecord.Type is CrmRecordType recordType))
                    {
                        return actions.ToArray();
                    }

                    if (recordType.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, nameof(ShowRecord), default(AddinActionKind), GetPopUrl(record))
                        {
                            DisplayText = "Show " + recordType.Name,
                            ImageSet = GetImage(recordType.Name)
                        });
                    }
                }
            }
            return actions.ToArray();
        }

        /// <summary>
        /// Perform action which earlier has been retrieved by <see cref="GetActions"/> method.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            // Only actions named after ShowRecord are handled; a null action or any other name
            // throws NotImplementedException.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // The URL is computed again from the record, not taken from the action. An empty id or
            // an entity other than customers, vendors or contacts gives null and ends in
            // NotSupportedException.
            var url = GetPopUrl(addinRecord);
            if (url == null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
                return null;
            // Here the id is read as "entity/number/apiId" and the number, the record's key, goes
            // into the bookmark; an id without a '/' throws IndexOutOfRangeException on the next lines.
            var idParts = addinRecord.Id.Split('/');
            var entity = idParts[0];
            var apiId = idParts[1];
            string baseUrl;
            // Online URLs are built as OnlinePopUrl/TenantGuid/EnvironmentName; on-premise URLs
            // use OnPremiseBaseUrl unchanged.
            if (!Settings.OnPremiseAuth)
                baseUrl = Settings.OnlinePopUrl + "/" + Settings.TenantGuid + "/" + Settings.EnvironmentName;
            else
                baseUrl = Settings.OnPremiseBaseUrl;
            var apiIdEncoded = BookmarkEncoder.EncodeBookmark(apiId, entity);
            // A null company name becomes an empty company parameter. For example, a
            // "customers/C001/..." id yields baseUrl?company=...&page=21&dc=0&bookmark= followed
            // by the bookmark encoded from "C001" and "customers".
            var company = Uri.EscapeDataString(Settings.CompanyName ?? "");
            switch (entity)
            {
                case "customers":
                    return baseUrl + "?company=" + company + "&page=21&dc=0&bookmark=" + apiIdEncoded;
                case "vendors":
                    return baseUrl + "?company=" + company + "&page=26&dc=0&bookmark=" + apiIdEncoded;
                case "contacts":
                    return baseUrl + "?company=" + company + "&page=5050&dc=0&bookmark=" + apiIdEncoded;
            }
            return null;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
			// An unknown typeId makes rt null, and the next line then throws
			// NullReferenceException.
			var rt = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            return rt.GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            // Only records without an id can be saved; updating an existing record throws.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            var recType = addressBookRecord.Type as CrmRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            // The entity is created under the configured company, at the path of the record type's
            // Id. The server's response is turned into a new record, so the caller gets a new
            // record with the server's values rather than the object it passed in.
            var res = await Client.CreateEntity($"companies({Settings.CompanyId})/" + recType.Id, JObject.FromObject(json)).ConfigureAwait(false);
            addressBookRecord = recType.GetAddressBookRecordFromJson(res);
            return (addressBookRecord);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Return true
        /// </summary>
        public bool SupportsDelta => true;


        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter throws before any cursor is created.
            return new BusinessCentralCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // This takes the API id from the third segment and needs at least three segments; a
            // null record or a shorter id throws. Contacts and other entities keep an empty
            // filter.
            var idParts = record.Id.Split('/');
            var entity = idParts[0];
            var contactNo = idParts[1];
            var apiId = idParts[2];
            string filter = "";
            switch (entity)
            {
                case "customers":
                    filter = "customerId eq " + apiId;
                    break;
                case "vendors":
                    filter = "vendorId eq " + apiId;
                    break;
            }
            // A ConcurrentBag is used because each related type adds records from its own
            // concurrent task; order is restored by the sort below.
            var records = new ConcurrentBag<RelatedDataRecord>();
            var maxRecords = offset + limit;
            // Each type fetches enough records to cover offset plus limit, in pages of at most 50.
            // For example, offset 60 and limit 20 give maxRecords 80 and pageLimit 50, so at most
            // two pages per type are read. With offset 5 and limit 10, one page of 15 is read.
            var pageLimit = Math.Min(maxRecords, 50);
            var tasks = relatedDataTypes.Cast<BusinessCentralRelatedDataType>().Select(async rdt =>
                {
                    var pageNum = 0;
                    var recordsGot = 0;
                    while (recordsGot < maxRecords)
                    {
                        // Create data cursor and get page
                        var results = await Client.GetRelatedAsync($"companies({Settings.CompanyId})/{rdt.Id}", filter, ++pageNum, pageLimit)
                            .ConfigureAwait(false);
                        JArray page = (JArray)results["value"];

                        // Convert records and put in bag of results
                        foreach (var item in page)
                        {
                            records.Add(rdt.GetRelatedDataRecordFromJson((JObject)item));
                        }

                        // Advance
                        recordsGot += page.Count;

                        // No more records left?
                        if (page.Count < pageLimit)
                        {
                            break;
                        }
                    }
                });

            // Wait for all data type parts of the data cursor query to complete
            await Task.WhenAll(tasks).ConfigureAwait(false);

            // Sort and cut records according to offset and limit
            var result = records
                .OrderBy(rdr => rdr.Type.Id)
                .ThenBy(rdr => rdr.Id)
                .Skip(offset)
                .Take(limit)
                .ToArray();

            return result;
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Always completes with an empty array, whatever the search.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }

        /// <summary>
        /// These are the same three plural names that Load recognizes in EnabledRecordTypeNames.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            ContactRecordType.PluralName,
            CustomerRecordType.PluralName,
            VendorRecordType.PluralName
        };

        /// <summary>
        /// Static, so it is shared by all add-in instances; entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
    }
}
