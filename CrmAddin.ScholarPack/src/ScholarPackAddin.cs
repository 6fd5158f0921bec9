/*
 * Connects the host CRM add-in framework to the ScholarPack API. Load reads the stored settings,
 * or uses defaults when there is no storage, and raises their version. It then builds an OAuth
 * client and an authorizing HTTP client from those settings, maps the enabled record type names to
 * record type objects, and makes one small staff list request. GetActions and DoAction offer a
 * single "ShowRecord" action, which opens a browser page whose address GetPopUrl builds. GetCursor
 * creates ScholarPackCursor instances that read through the Client, Settings and RecordTypes set
 * in Load, so Load must finish before any cursor is used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using CrmAddin.ScholarPack.Api;

namespace CrmAddin.ScholarPack
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class ScholarPackAddin : CrmAddinBase, IActionFeature, ICursorFeature
    {
        private const string AddinDescription = "ScholarPack";

        /// <summary>
        /// Static, so every instance of the add-in shares one image cache, keyed by image type name
        /// and filled lazily by GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override string Description => AddinDescription;

        internal ScholarPackSettings Settings { get; private set; }

        internal IWebServerExtensibility WebServer { get; private set; }

        internal ScholarPackClient Client { get; private set; }

        public ScholarPackAddin(string id, IWebServerExtensibility webServer) : base(id)
        {
            WebServer = webServer;
        }

        public override ICrmConfiguration CreateConfiguration() => new ScholarPackConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist first, because the upgrade step, both client factories and the
            // record type mapping all read them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            var oauth = CreateOAuthClient(Settings, WebServer);
            Client = CreateApiClient(oauth, Settings);

            // Names are matched case-insensitively against the two plural names, and any other
            // stored name maps to null and is filtered out. The query is assigned without ToArray.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new ContactRecordType(this);
                else if (etn.Equals(StaffRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new StaffRecordType(this);
                else
                    return null;
            }).Where(rt => rt != null);

            // Fetches one page of staff through the authorizing client. An exception here leaves
            // Load after Client and RecordTypes are already assigned.
            await Client.ListAsync("staff", 1, 10).ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // A null storage gives default settings that are not tied to any store.
            if (storage == null)
            {
                Settings = new ScholarPackSettings();
            }
            else
            {
                Settings = await ScholarPackSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Upgrade settings if required
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            // Only settings below version 1 are touched. For example, Version 0 becomes 1 and is
            // saved. Settings already at version 1 are not written again on load.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;


                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// Returns an empty array for a null record, for a record that is not an AddressBookRecord,
        /// or for one whose type is not a CrmRecordType. Otherwise it returns at most one
        /// ShowRecord action. The URL is computed here, ahead of any click, so it can be null for
        /// an unrecognised type id.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            // Return an empty list if the context could not be retrieved.
            if (record == null)
            {
                return actions.ToArray();
            }

            // Create actions based on the record type.
            if (record is AddressBookRecord ab)
            {
                // Get the record type from the record.
                if (!(ab.Type is CrmRecordType rt))
                {
                    return actions.ToArray();
                }

                // If the specified record can be shown, create the corresponding action.
                if (rt.SupportsShowRecord)
                {
                    // The label says "Student of Contact" only for ContactRecordType and "Staff
                    // member" otherwise. The image key is the type name, so a name "X" looks up
                    // resources named "ScholarPackX".
                    actions.Add(new AddinAction(record, "ShowRecord"
                        , AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = $"Show {((rt is ContactRecordType) ? "Student of Contact" : "Staff member")}",
                        ImageSet = GetImage(rt.Name)
                    });
                }
            }


            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // The match is ordinal and case-sensitive. A null action, or any other action name,
            // ends in NotImplementedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Show the record on ScholarPack website/portal.
        /// </summary>
        /// <param name="addinRecord"></param>
        /// <returns></returns>
        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));


            // Create the url link
            string url = GetPopUrl(addinRecord);

            // GetPopUrl returns null for unrecognised record kinds or type ids, and that becomes a
            // NotSupportedException naming the record's class and id.
            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

            // Launch the site.
            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Get the ScholarPack CRM URL for the selected record or null if not available.
        /// </summary>
        /// <param name="addinRecord"></param>
        /// <returns></returns>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            // Takes the part after the first slash of an id shaped like the record type's
            // IdFormat. For example, "staff/42" gives "42". An id with no slash throws
            // IndexOutOfRangeException.
            string recordId = addinRecord.Id.Split('/')[1];

            if (addinRecord is AddressBookRecord ab)
            {
                // CRM specific data.
                string recordType = ab.Type.Id;
                // Type ids are compared case-sensitively. "Contact" opens the student details
                // page, using the id as studentid, and "Staff" opens the staff page, using it as
                // staffid.
                if (recordType == "Contact")
                {
                    return $"https://scholarpack1.co.uk/sandbox_galnotec/main/index_html/cbds/studentdetails/index_html?studentid={recordId}";
                }
                else if (recordType == "Staff")
                {
                    return $"https://scholarpack1.co.uk/sandbox_galnotec/main/modules/Admin/Personnel/Staff/index_html?staffid={recordId}";
                }
                else
                {
                    return null;
                }
            }


            return null;
        }

        /// <summary>
        /// Gets the supported record type names for this addin
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[] { ContactRecordType.PluralName, StaffRecordType.PluralName };
        /// <summary>
        /// Reports no incremental mode; each ScholarPackCursor pages through every enabled record
        /// type in full.
        /// </summary>
        public bool SupportsDelta => false;

        /// <summary>
        /// Gets a cursor for moving through this addin's records
        /// </summary>
        /// <param name="p">Parameters for the cursor</param>
        /// <returns>The cursor</returns>
        public ICursor GetCursor(CursorParameters p)
        {
            if (p == null) throw new ArgumentNullException(nameof(p));
            return new ScholarPackCursor(this, p);
        }



        /// <summary>
        /// Static so the configuration dialog can build clients from settings that are not yet
        /// saved. Authorization and token endpoints both come from ApiDomain. Only a 401 response
        /// makes the retry predicate return true. Empty stored tokens give a client without tokens,
        /// and otherwise the stored JSON is parsed into the initial OAuthResult.
        /// </summary>
        internal static OAuthClient CreateOAuthClient(ScholarPackSettings settings, IWebServerExtensibility webServer)
        {
            var oauth = new OAuthClient(AddinDescription, GetImage("Addin"), (hrm, t) =>
                        Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                AuthorizationEndpoint = new Uri($"https://{settings.ApiDomain}/oauth2/authorize/"),
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("/scholarpack", UriKind.Relative),
                ResponseMethod = OAuthResponseMethod.Query,
                Scope = "student:read staff:read contacts:first-party contacts:third-party",
                TokenEndpoint = new Uri($"https://{settings.ApiDomain}/oauth2/token/"),
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens)),
                WebServer = webServer,
            };


            // New tokens are written back and saved only when the settings came from a store;
            // default settings built without storage keep them in memory only.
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

        internal ScholarPackClient CreateApiClient(OAuthClient oauth, ScholarPackSettings settings)
        {
            // Each request passes first through AuthorizingHandler, which uses the OAuth client's
            // retry predicate and access token source, and then through the logging handler that
            // wraps the factory's inner handler.
            var authorizedHttpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner)
                , oauth.RetryRequired, oauth.GetAccessTokenAsync));
            authorizedHttpClient.BaseAddress = new Uri($"https://{settings.ApiDomain}/api/v1");
            return new ScholarPackClient(authorizedHttpClient);
        }

        /// <summary>
        /// Looks up resources named after the description plus the key. A set that loads with no
        /// images is replaced by the "ScholarPackAddin" resources. A null set is cached as it
        /// stands, because a null count check does not equal false.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var ims = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                if (ims?.Images?.Any() == false)
                {
                    ims = ImageSet.FromResourcesOfCallingAssembly("ScholarPackAddin");
                }
                return ims;
            });
        }
    }
}
