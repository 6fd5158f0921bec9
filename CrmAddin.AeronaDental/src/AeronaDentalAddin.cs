/*
 * Integrates the AeronaDental API as a CRM add-in that offers search and a per-record action list.
 * Load must run first: it reads or creates the settings, bumps their version if older, builds the
 * API client from them, and registers the single patient record type. It then makes one practices
 * request, so bad credentials or URLs fail during loading. Search delegates to the patient record
 * type, while GetActions only offers a show action whose icon comes from a shared, lazily filled
 * image cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.AeronaDental.Api;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AeronaDental
{
    [CrmAddinDescription(Author = "Developer", Description = "AeronaDental")]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
    public sealed class AeronaDentalAddin : CrmAddinBase,
        IActionFeature,
        ISearchFeature
    {
        private const string AddinDescription = "AeronaDental";

        /// <summary>
        /// Shared across all add-in instances and keyed by record type name; whatever a lookup
        /// produces, even a fallback set or null, is cached and not reloaded.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var set = ImageSet.FromResourcesOfCallingAssembly(string.Concat(AddinDescription, key));
                // Falls back to the class-named resource only when a set was found but holds no
                // images; a null set makes the comparison false and is cached as null. For type
                // "Patient" the first lookup uses "AeronaDentalPatient".
                if (set?.Images?.Any() == false)
                    set = ImageSet.FromResourcesOfCallingAssembly(nameof(AeronaDentalAddin));
                return set;
            });
        }

        public override string Description => AddinDescription;
        internal AeronaDentalSettings Settings { get; private set; }
        internal AeronaDentalApiClient Client { get; private set; }
        internal AeronaDentalPatientRecordType Patients { get; private set; }

        public AeronaDentalAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new AeronaDentalConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the client is built, because its constructor reads ApiUrl
            // and any stored AuthToken.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            Client = new AeronaDentalApiClient(Settings,
                HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner)));

            Patients = new AeronaDentalPatientRecordType(this);

            RecordTypes = new[]
            {
                Patients
            };

            // This is a handy call to test that authentication, url, etc. are all working properly
            await Client.GetPracticesAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage != null
                ? await AeronaDentalSettings.LoadAsync(storage).ConfigureAwait(false)
                : new AeronaDentalSettings();
        }

        private async Task UpgradeSettingsAsync()
        {
            // A newly created settings object already has Version 1, equal to CurrentVersion, so
            // only settings loaded with a lower stored Version are saved here, through the storage
            // that LoadAsync attached.
            if (AeronaDentalSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = AeronaDentalSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null parameter set yields an empty array without calling the API.
            return searchParameters == null ? Array.Empty<AddressBookRecord>() :
                (await Patients.SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            // Records of any other kind get no actions, so an empty array is returned.
            if (record is AddressBookRecord r)
            {
                actions.Add(new AddinAction(record, "ShowRecord")
                {
                    DisplayText = "Show " + r.Type.Name,
                    ImageSet = GetImage(r.Type.Name)
                });
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            throw new NotSupportedException();
        }
    }
}
