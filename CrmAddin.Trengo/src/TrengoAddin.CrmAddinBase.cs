/*
 * Runs the addin's lifecycle. Load reads settings from storage, raises their stored version,
 * registers the single contacts record type, builds the API client, and starts telephony event
 * handling when a host and a SIP channel token are both present. Unload stops that handling.
 * Settings must be loaded before CreateLoggingHttpClient runs, because the bearer token is read
 * from them when the client is built. The static photo helper resolves image fields that still
 * hold pending picture tasks.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Trengo
{
    public sealed partial class TrengoAddin
    {
        public override string Description => AddinDescription;

        internal TrengoSettings Settings { get; private set; }

        internal TrengoApiClient ApiClient { get; private set; }

        internal IAddinHost Host { get; }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new TrengoConfig(this);
        }

        public TrengoAddin(string id, IAddinHost telephony)
            : base(id)
        {
            Host = telephony;
        }

        /// <summary>
        /// Without storage the addin runs on default settings that are never loaded from anywhere.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new TrengoSettings();
            }
            else
            {
                TrengoSettings settings = await TrengoSettings.LoadAsync(storage).ConfigureAwait(false);
                Settings = settings;
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // A save happens only when the stored version is below CurrentVersion; an equal or
            // higher version leaves the settings untouched.
            if (TrengoSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = TrengoSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // One record type, taken from ContactsEntityType, is exposed, and new records of it
            // may be created.
            RecordTypes = new AddressBookRecordType[]
            {
                new AddressBookRecordType(this, ContactsEntityType.Instance.ApiResource, ContactsEntityType.Instance.SingularName, canCreate:true, false)
            };

            // This has to come after the settings are loaded, since the client takes its API key
            // from them.
            ApiClient = new TrengoApiClient(CreateLoggingHttpClient());

            // Event handling needs both a host to subscribe to and a channel token to send with
            // every call status.
            if (Host != null && !string.IsNullOrEmpty(Settings.SipChannelToken))
            {
                ActivateEventHandling();
            }
        }

        /// <summary>
        /// Create an http client with the TrengoAddin API base address and other request parameters,
        /// and with a logging http handler that can be used for tracing http requests.
        /// </summary>
        internal HttpClient CreateLoggingHttpClient()
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient((inner) => CreateLoggingHttpHandler(inner));
            httpClient.BaseAddress = new Uri("https://app.trengo.com/api/v2/");
            // The key is captured at this point, so a later change to Settings.ApiKey does not
            // reach this client.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.ApiKey);
            return httpClient;
        }

        public override Task Unload()
        {
            // DeactivateEventHandling does nothing if handling was never activated, so Unload also
            // works after a Load that had no host or token.
            DeactivateEventHandling();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Wait for the pictures of an address book record, to be loaded.
        /// </summary>
        /// <param name="abr">Address Book Record to wait for</param>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // Image fields whose value is a Task<RawImage> are awaited one after another, and each
            // value is replaced by the loaded image. Fields that already hold an image are left as
            // they are, and a faulted picture task throws out of this method.
            foreach (AddressBookField field in abr.Fields.Where((f) => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> pictureTask)
                {
                    var pictureResult = await pictureTask.ConfigureAwait(false);
                    field.Value = pictureResult;
                }
            }
        }

        internal AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity)
        {
            return ContactsEntityType.Instance.CreateAbrFromEntity(this, entity);
        }
    }
}
