/*
 * Add-in entry point. Load reads or creates the settings, raises their version, creates the single
 * contact record type, and builds an HTTP client whose base address comes from the configured
 * subdomain, then pings the service. Search passes the work to the record type and pages the
 * results. GetActions and DoAction turn a contact record into a "ShowRecord" action and open the
 * record's url in the browser. RecordType and Client are only set in Load, so Load has to finish
 * before Search or SearchByTelAsync is called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.DigitaalKantoor.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.DigitaalKantoor
{
    [CrmAddinDescription(Author = "Dev", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class DigitaalKantoorAddin : CrmAddinBase, IActionFeature, ISearchFeature
    {
        #region ctor
        public DigitaalKantoorAddin(string id) : base(id)
        {
        }
        #endregion

        #region prop

        /// <inheritdoc />
        public override string Description => AddinDescription;

        internal DigitaalKantoorSettings Settings { get; private set; }

        internal HttpClient Client { get; private set; }

        internal DigitaalKantoorContactRecordType RecordType { get; private set; }

        #endregion

        #region meth

        /// <inheritdoc />
        public override ICrmConfiguration CreateConfiguration()
        {
            return new DigitaalKantoorConfig(this);
        }

        /// <inheritdoc />
        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the client is built, since BaseAddress is derived from
            // Subdomain.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            RecordType = new DigitaalKantoorContactRecordType(this);
            RecordTypes = new[]
            {
                RecordType
            };
            Client = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            Client.BaseAddress = Settings.BaseAddress;
            // Ping search to verify the config works.
            await SearchByTelAsync("00000000").ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // New settings already carry CurrentVersion, so UpgradeSettingsAsync does not try to
            // save settings that have no storage attached.
            if (storage == null)
            {
                Settings = new DigitaalKantoorSettings();
            }
            else
            {
                Settings = await DigitaalKantoorSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Save writes back to the storage the settings were loaded from, so this branch only
            // works for settings that came from LoadAsync with an existing file.
            if (DigitaalKantoorSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info(
                    "Settings need to be upgraded, this may take a few seconds...",
                    nameof(UpgradeSettingsAsync));
                // No-op for so far.
                Settings.Version = DigitaalKantoorSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request yields no records instead of an exception.
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // This throws InvalidOperationException when the parameters have neither an Id nor
            // telephone digits.
            var addressBookRecords = await RecordType.SearchAsync(searchParameters).ConfigureAwait(false);

            // Apply offset and count.
            return
                addressBookRecords.Skip(searchParameters.Offset)
                    .Take(searchParameters.Count)
                    .ToArray();
        }

        internal async Task<JObject> SearchByTelAsync(string tel)
        {
            var jObject = await Client.GetForResultAs<JObject>($"telefooncentrale.php?cli={tel}&status=invite")
                .ConfigureAwait(false);
            return jObject;
        }

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record is AddressBookRecord abr)
            {
                // Records of other record types get no actions.
                if (!(abr.Type is DigitaalKantoorContactRecordType dac))
                {
                    return actions.ToArray();
                }

                actions.Add(dac.GetAction(abr));
            }

            return actions.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            // A null action or any other action name reaches the NotSupportedException below, and
            // a null action gives an empty name in the message.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotSupportedException($"Action {addinAction?.Action} is not supported.");
        }

        private static Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // The Id is the JSON response kept by GetAbrIdFromJson; if it has no url, the record
            // cannot be opened.
            var url = (string)JObject.Parse(addinRecord.Id)["url"];
            if (url == null)
            {
                throw new NotSupportedException(
                    $"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }
        #endregion

        private const string AddinDescription = "Digitaal Kantoor";

        /// <summary>
        /// Static, so the images are shared by every add-in instance and loaded once per record
        /// type name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages
            = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly("DigitaalKantoor" + key);
                // A set with no images falls back to the generic add-in image; a null set stays
                // null, because null == false is false.
                if (imageSet?.Images?.Any() == false)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("DigitaalKantoorAddin");
                }

                return imageSet;
            });
        }
    }
}
