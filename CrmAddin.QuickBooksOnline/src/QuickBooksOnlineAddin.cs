/*
 * Connects the CRM host to the accounting service's customers and vendors. Load reads and upgrades
 * the stored settings, builds an OAuth client and an authorizing HTTP client from them, picks the
 * enabled record types, then makes one company-info call so that a missing authorization or an
 * unreachable API makes the load fail. Records are read through QuickBooksOnlineCursor, new ones
 * are created by Save, and the show actions open the record's web page in the browser. The
 * configuration screen also uses CreateOAuthClient, CreateApiClient and SupportedRecordTypeNames,
 * so both build clients from settings the same way. Images are cached per type name in a static
 * dictionary.
 */
using CrmAddin.QuickBooksOnline.Api;
using CrmAddin.QuickBooksOnline.QuickBooksOnlineOAuth;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.QuickBooksOnline
{
    /// <summary>
    /// Tells the host that the add-in can show records and add contacts, but cannot create or show
    /// activities or edit existing contacts; Save and Delete below keep to this.
    /// </summary>
    [CrmAddinDescription(Author = "XY", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class QuickBooksOnlineAddin: CrmAddinBase, IActionFeature, ICursorFeature, IModifyFeature
    {
        /// <summary>
        /// Used for Description, for the OAuth client's name and as the prefix of image resource
        /// names in GetImage, so changing it changes which embedded images are found.
        /// </summary>
        private const string AddinDescription = "QuickBooksOnline";

        public override string Description => AddinDescription;
        internal QuickBooksOnlineSettings Settings { get; private set; }
        internal IWebServerExtensibility WebServer { get; private set; }
        internal Api.Client Client { get; private set; }
        /// <summary>
        /// Static, so every add-in instance shares it; keyed by the type name passed to GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public QuickBooksOnlineAddin(string id, IWebServerExtensibility webServer) : base(id)
        {
            this.WebServer = webServer;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new QuickBooksOnlineConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Order matters: settings must exist before they are upgraded and before clients are
            // built, and the API client needs the OAuth client to get its access tokens.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Init OAuth client
            OAuthClient oauth = CreateOAuthClient(Settings, this.WebServer);

            // Init API client
            Client = CreateApiClient(oauth, Settings);

            // Note the record types that are selected for use
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select<string, QuickBooksOnlineRecordType>(etn =>
                {
                    // RecordTypes keeps this deferred query, so each enumeration builds new
                    // record-type objects. Names are matched case-insensitively, and any name that
                    // is not one of the two plural names yields null and is dropped.
                    if (etn.Equals(VendorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new VendorRecordType(this);
                    }
                    if (etn.Equals(CustomerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new CustomerRecordType(this);
                    }
                    return null;
                })
                .Where(rt => rt != null);

            // Test connection to be sure we're authorized/authorizable and API is available
            await Client.GetList($"companyinfo/{Settings.CompanyId}").ConfigureAwait(false);
        }

        /// <summary>
        /// With no storage the settings are defaults with no Storage attached, so Save would throw
        /// on them; UpgradeSettingsAsync never saves these, because fresh defaults already carry
        /// CurrentVersion.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new QuickBooksOnlineSettings();
            }
            else
            {
                Settings = await QuickBooksOnlineSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Settings stored without a Version read as 0 (see the Populate option on Version), which
        /// is below CurrentVersion 1, so they are stamped with the new version and saved once;
        /// nothing else is migrated.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            // Check if we need to upgrade the settings
            if (QuickBooksOnlineSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = QuickBooksOnlineSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        // When getting a record, see if any of the photo fields need waiting on
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // Image fields may hold a pending Task<RawImage>; each one is awaited in turn and the
            // field is overwritten with the image, so callers then see plain images. Fields that
            // already hold an image are left alone.
            foreach (var f in (from f in abr.Fields where f.Descriptor.FieldType == FieldType.Image select f))
            {
                if (f.Value is Task<RawImage> tri)
                {
                    var img = await tri.ConfigureAwait(false);
                    f.Value = img; // Replace task with actual image
                }
            }
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            // Actions are offered only for address book records whose type is a CrmRecordType; any
            // other record, or null, gives an empty array.
            if (record != null && record is AddressBookRecord abr && abr.Type is CrmRecordType crt)
            {
                if (crt.SupportsShowRecord)
                {
                    // The action id is the method name, which DoAction compares ordinally to send
                    // the click back to ShowRecord.
                    actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default)
                    {
                        DisplayText = $"Show {crt.Name}",
                        ImageSet = GetImage(crt.Name)
                    });
                }
                if (crt.SupportsShowRecordInEditMode)
                {
                    actions.Add(new AddinAction(record, AddinAction.CommonActions.ShowRecordInEditMode, AddinActionKind.Default)
                    {
                        DisplayText = $"Show {crt.Name} in edit mode",
                        ImageSet = GetImage(crt.Name)
                    });
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // A null action or an unknown action id falls through to the NotImplementedException
            // at the end.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            if (AddinAction.CommonActions.ShowRecordInEditMode.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, true);
            }
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string pop_url = GetPopUrl(addinRecord, showInEditMode);
            Platform.Current.OpenUrlInBrowser(pop_url);

            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            // Record ids have the form type/id: "Customer/42" gives sep 8, type "Customer" and
            // qboId "42", so the URL is the root plus /app/customerdetail?nameId=42. The id must
            // contain a slash, the type is matched case-sensitively, and any other type throws.
            int sep = addinRecord.Id.IndexOf('/');
            string type = addinRecord.Id.Substring(0, sep);
            string qboId = addinRecord.Id.Substring(sep + 1);
            // The web root follows the same Sandbox flag that picks the API address and the OAuth
            // credentials.
            string root = Settings.Sandbox ? SandboxSettings.POP_URL : ProductionSettings.POP_URL;

            if (("Customer" == type))
            {
                return string.Format(root + "/app/customerdetail?nameId={0}", qboId);
            }
            if (("Vendor" == type))
            {
                return string.Format(root + "/app/vendordetail?nameId={0}", qboId);
            }
            throw new NotImplementedException();
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Builds the record from an empty JSON object, so each field starts with whatever the
            // record type maps an absent property to.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            // Only new records can be saved; a record that already has an id would be an edit,
            // which the add-in declares it cannot do.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }
            var recType = addressBookRecord.Type as CrmRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            // The created entity's JSON from the service replaces the record, so the caller must
            // use the returned instance.
            var newJson = await Client.Create(recType.Id, json).ConfigureAwait(false);
            addressBookRecord = recType.GetAddressBookRecordFromJson(newJson);
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Without delta support the cursor reports every record as Added on each read.
        /// </summary>
        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            return new QuickBooksOnlineCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        /// <summary>
        /// Also serves as the default for enabled record types in the settings and as the choices
        /// in the configuration screen's option list.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new string[]
        {
            VendorRecordType.PluralName,
            CustomerRecordType.PluralName
        };

        // create oauth client
        internal static OAuthClient CreateOAuthClient(QuickBooksOnlineSettings settings, IWebServerExtensibility webServer)
        {
            // Init OAuth client
            var oauth = new OAuthClient(AddinDescription, GetImage("Addin"),
                needsNewAuthorization: (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                // The client adds client id, response type, scope, redirect address and a new random state to each sign-in.
                AuthorizationEndpoint = new Uri("https://appcenter.intuit.com/connect/oauth2"),
                ClientId = settings.Sandbox ? "YOUR_SANDBOX_CLIENT_ID" : ProductionSettings.CLIENT_ID,
                ClientSecret = settings.Sandbox ? "YOUR_SANDBOX_CLIENT_SECRET" : ProductionSettings.CLIENT_SECRET,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("https://callback.galnotec.net:21049/quickbooksonline/"),
                ResponseMethod = OAuthResponseMethod.Query,
                Scope = "com.intuit.quickbooks.accounting",
                TokenEndpoint = new Uri("https://oauth.platform.intuit.com/oauth2/v1/tokens/bearer"),
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens))
            };
            // Whenever tokens change they are copied into the settings and saved, but only when
            // the settings came from storage; defaults without storage keep the tokens in memory
            // only.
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

        // create the API client
        internal Api.Client CreateApiClient(OAuthClient oauth, QuickBooksOnlineSettings settings)
        {
            var httpf = HttpClientFactory.Default;
            // A request passes first through the AuthorizingHandler, which attaches a Bearer
            // access token from the OAuth client and uses RetryRequired to decide on a retry, then
            // through the logging handler and on to the inner handler.
            var apiClient = httpf.CreateHttpClient(inner =>
                new AuthorizingHandler(
                    CreateLoggingHttpHandler(inner),
                    oauth.RetryRequired,
                    t => oauth.GetAccessTokenAsync(t),
                    "Bearer"));
            // Relative paths such as companyinfo/{id} resolve against this base address.
            apiClient.BaseAddress = new Uri(settings.Sandbox ? SandboxSettings.API_URL : ProductionSettings.API_URL);
            apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json")); // ContentType
            // The company id from the settings is handed to the API client together with the HTTP
            // client.
            return new Api.Client(apiClient, settings.CompanyId);
        }

        internal static ImageSet GetImage(string type)
        {
            // Under concurrent first calls for one key GetOrAdd may run the factory more than
            // once, but only one result is stored and returned.
            return _cachedImages.GetOrAdd(type, key =>
            {
                var img = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                // Only a set whose Images list exists and is empty falls back to the add-in's own
                // image; a null set or null list compares as null rather than false and is cached
                // as it is. For example, GetImage("Customer") looks for the resource named
                // QuickBooksOnlineCustomer.
                if (img?.Images?.Any() == false)
                {
                    img = ImageSet.FromResourcesOfCallingAssembly(nameof(QuickBooksOnlineAddin));
                }
                return img;
            });
        }
    }
}
