/*
 * Connects the CRM add-in host to a contacts web API. Load reads stored settings, or defaults when
 * there is no storage, and raises the settings version. It then builds one person record type for
 * each enabled name, creates the HTTP client and makes one branch request. Cursor requests get an
 * AgentOsCursor built over this add-in. Address-book records get a single show-record action whose
 * URL is the last semicolon-separated part of the record id. Settings and Client are set only by
 * Load, so they are null until it has run.
 */
using CrmAddin.AgentOs.Api;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AgentOs
{
    [CrmAddinDescription(Author = "Dev", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowRecord = true)]
    public sealed class AgentOsAddin : CrmAddinBase, ICursorFeature, IActionFeature
    {
        /// <summary>
        /// Load can map only these five names, compared case-insensitively, to record types; the
        /// config form also selects all of them when no saved list exists.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new string[] { "Landlords", "Lettings applicants", "Sales applicants", "Tenants", "Vendors" };

        /// <summary>
        /// Static, so every add-in instance in the process shares this cache, and entries are never
        /// removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        private const string AddinDescription = "agentOS";

        internal static ImageSet GetImage(string type)
        {
            // For example, type "Tenant" gives the key "AgentOsTenant".
            string imageKey = $"{"AgentOs"}{type}";
            return _cachedImages.GetOrAdd(imageKey, (key) =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(key);
                // Falls back to the generic image set when the type-specific one is null or empty;
                // GetOrAdd then caches that fallback under the type's own key.
                if (imageSet?.Images?.Any() != true) imageSet = ImageSet.FromResourcesOfCallingAssembly("AgentOsAddin");
                return imageSet;
            });
        }

        public override string Description => AddinDescription;

        internal AgentOsSettings Settings { get; private set; }

        internal AgentOsContactsApiClient Client { get; private set; }

        internal AgentOsPersonContactRecordType PersonContactRecordType { get; private set; }

        public AgentOsAddin(string id) : base(id)
        { }

        public override ICrmConfiguration CreateConfiguration() => new AgentOsConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            PersonContactRecordType = new AgentOsPersonContactRecordType(this);
            // The Select is deferred, so the record-type objects are built when RecordTypes is
            // enumerated, not here; a name that matches none of the five cases yields null, and
            // the Where removes it.
            RecordTypes = Settings.EnabledRecordTypeNames.Select((etn) =>
            {
                if (string.Equals(etn, "Landlords", StringComparison.OrdinalIgnoreCase))
                    return new AgentOsPersonRecordType(this, "landlords", "Landlord");
                else if (string.Equals(etn, "Lettings applicants", StringComparison.OrdinalIgnoreCase))
                    return new AgentOsPersonRecordType(this, "applicants/lettings", "Lettings applicant");
                else if (string.Equals(etn, "Sales applicants", StringComparison.OrdinalIgnoreCase))
                    return new AgentOsPersonRecordType(this, "applicants/sales", "Sales applicant");
                else if (string.Equals(etn, "Tenants", StringComparison.OrdinalIgnoreCase))
                    return new AgentOsPersonRecordType(this, "tenants", "Tenant");
                else if (string.Equals(etn, "Vendors", StringComparison.OrdinalIgnoreCase))
                    return new AgentOsPersonRecordType(this, "vendors", "Vendor");
                else
                    return (AgentOsPersonRecordType)null;
            })
            .Where(rt => rt != null);

            // The client is built only after settings are loaded and upgraded, because it takes
            // the URL, key and company name from them.
            Client = CreateApiClient(Settings.ApiUrl, Settings.ApiKey, Settings.CompanyShortName);
            // The branch result is discarded; any exception from this request propagates out of
            // Load.
            await Client.GetBranchesAsync(0, 0).ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the add-in runs on default settings.
            if (storage == null)
            {
                Settings = new AgentOsSettings();
                return;
            }

            Settings = await AgentOsSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 only get their version number raised and are then saved
            // again; no other values change.
            const int UpToVersion = 1;
            if (Settings.Version < UpToVersion)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = UpToVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() => Task.CompletedTask;

        #region ICursorFeature Members

        public bool SupportsDelta => false;

        /// <summary>
        /// A null parameter throws before any cursor is created.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new AgentOsCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        #endregion ICursorFeature Members

        #region IActionFeature Members

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            // Any record that is not an address-book record with a CrmRecordType gets an empty
            // action list.
            if (!(addinRecord is AddressBookRecord r && r.Type is CrmRecordType rt))
                return Array.Empty<AddinAction>();

            return new AddinAction[]
            {
                new AddinAction(addinRecord, nameof(AddinAction.CommonActions.ShowRecord), AddinActionKind.Default, GetPopUrl(addinRecord))
                {
                    // With a record type named "Tenant", the text is "Show Tenant" and the image
                    // key is "AgentOsTenant".
                    DisplayText = $"Show {rt.Name}",
                    ImageSet = GetImage(rt.Name)
                }
            };
        }

        private static string GetPopUrl(AddinRecord record)
        {
            if (record == null)
                return null;

            // An id of "a;b;c" gives "c"; an id without ';' is returned whole, and a null id gives
            // null.
            return record.Id?.Split(new char[] { ';' })?.LastOrDefault();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction.Action == nameof(AddinAction.CommonActions.ShowRecord))
            {
                var popUrl = GetPopUrl(addinAction.Record);
                // popUrl is null only when the record id is null.
                if (popUrl == null)
                    throw new NotSupportedException($"Cannot get pop url for record with id: {addinAction.Record.Id}");
                Platform.Current.OpenUrlInBrowser(popUrl);
                return Task.CompletedTask;
            }
            else
            {
                // Only the show-record action is handled; every other action name throws.
                throw new NotSupportedException();
            }
        }

        #endregion IActionFeture members

        internal AgentOsContactsApiClient CreateApiClient(string apiUrl, string apiKey, string companyShortName)
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient((inner) => CreateLoggingHttpHandler(inner));
            // The base address is the API URL followed by "/v4/contacts/", then the company short
            // name and a slash; because of the trailing slash, relative request paths resolve
            // under the company segment.
            httpClient.BaseAddress = new Uri(apiUrl
                .AddSuffix("/v4/contacts/", StringComparison.OrdinalIgnoreCase)
                .AddSuffix(companyShortName + "/", StringComparison.OrdinalIgnoreCase)
                );

            // Every request made through this client sends the key in an "api_key" header.
            httpClient.DefaultRequestHeaders.Add("api_key", apiKey);
            return new AgentOsContactsApiClient(httpClient);
        }
    }
}
