/*
 * Hosts the Fuse Metrix add-in. It loads and upgrades stored settings, builds one authenticated
 * HTTP client from them, registers a single contact record type, and routes searches and the
 * show-record action to that type. Load must finish before Search or GetActions, since both use
 * the record type and the client created there. Settings are read only in Load, so changed
 * credentials take effect after the next Load. Action images are cached per record type name for
 * the life of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.FuseMetrix
{
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class FuseMetrixAddin : CrmAddinBase, IActionFeature, ISearchFeature
    {
        private const string AddinDescription = "Fuse Metrix";

        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // The resource name is "FuseMetrix" plus the type, so "Contact" gives
            // "FuseMetrixContact"; a set that loads with no images falls back to
            // "FuseMetrixAddin".
            return _cachedImages.GetOrAdd(type, key =>
            {
                var image = ImageSet.FromResourcesOfCallingAssembly($"FuseMetrix{key}");

                if (image?.Images?.Any() == false)
                {
                    image = ImageSet.FromResourcesOfCallingAssembly("FuseMetrixAddin");
                }

                return image;
            });
        }

        public FuseMetrixAddin(string id) : base(id){ }

        public override string Description => AddinDescription;

        public override ICrmConfiguration CreateConfiguration()
        {
            return new FuseMetrixConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings come first because both the upgrade and the client read them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            RecordTypes = new[] { new Api.FuseMetrixContactRecordType(this) };

            InitializeClient();
        }
        internal FuseMetrixSettings Settings { get; private set; }
        internal Api.FuseMetrixApiClient Client { get; private set; }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used.
            Settings = storage == null ? new FuseMetrixSettings() : await FuseMetrixSettings.LoadAsync(storage).ConfigureAwait(false);
        }
        // Upgrade older obsolete settings.
        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are marked as version 1 and saved.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void InitializeClient()
        {
            // Requests pass through the handler built by CreateLoggingHttpHandler.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));

            // Set authentication.
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.Username + ":" + Settings.Password));
            // Basic authentication sends "username:password", UTF-8 encoded in Base64, with every
            // request.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);

            // Set default base URL, which endpoints would be appended.
            httpClient.BaseAddress = Settings.BaseUrl;

            // Set the client object.
            Client = new Api.FuseMetrixApiClient(httpClient);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // Relies on Load having set exactly one record type, the contact type; null parameters
            // have already returned an empty array without a request.
            return (await ((Api.FuseMetrixContactRecordType)RecordTypes.First()).SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            // Only address book records whose type is a CrmRecordType that supports showing
            // records get an action; all others get an empty array.
            if (record is AddressBookRecord book && book.Type is CrmRecordType type)
            {
                if (type.SupportsShowRecord)
                {
                    // The record's pop URL is attached, and the label and icon follow the type
                    // name, as in "Show Contact".
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = "Show " + type.Name,
                        ImageSet = GetImage(type.Name),
                    });
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            // Any other action, including a null one, ends here.
            throw new NotImplementedException();
        }

        private static Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string url = GetPopUrl(addinRecord);

            if (url == null)
            {
                // Reached when the record has no Id, because the Id is the URL.
                throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
            }

            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }
        private static string GetPopUrl(AddinRecord addinRecord)
        {
            // The record Id is used unchanged as the address to open.
            return addinRecord?.Id;
        }
    }
}
