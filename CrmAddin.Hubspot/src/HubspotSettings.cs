using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Serialization;
using IXRIRIX.Common.Storage;

#nullable enable

namespace CrmAddin.Hubspot
{
    /// <summary>
    /// Persisted as config.json in key-value storage; every public property is serialized.
    /// </summary>
    internal class HubspotSettings
    {
        #region Hubspot documented limits

        /// <summary>
        /// Upper bounds imposed by the service; search requests must be built within them.
        /// </summary>
        internal const int MaxFilterGroupsPerSearch = 5;
        internal const int MaxFiltersPerGroup = 6;
        /// <summary>
        /// Lower than groups times filters (5 x 6 = 30), so the total must be checked separately.
        /// </summary>
        internal const int MaxFiltersPerSearch = 18;
        internal const int MaxSearchesPerSecond = 5;
        internal const int MaxResultsPerSearch = 200;
        internal const int MaxRecordsPerBatch = 100;
        internal const int DefaultPageSize = 100;

        #endregion

        #region Known UUID of HubSpot callDispositions

        internal const string CallDispositionBusy = "9d9162e7-6cf3-4944-bf63-4dff82258764";
        internal const string CallDispositionConnected = "f240bbac-87c9-4f6e-bf70-924b57d47db7";
        internal const string CallDispositionLeftMessage = "a4c4c377-d246-4b32-a13b-75a56a4cd0ff";
        internal const string CallDispositionLeftVoicemail = "b2cf5968-551e-4856-9783-52b3da59a7d0";
        internal const string CallDispositionUnanswered = "73a0d17f-1163-4015-bdd5-ec830791da20";
        internal const string CallDispositionWrongNumber = "17b47fee-58de-441e-a44c-c6300d46f273";

        #endregion

        internal const int CurrentVersion = 1;

        /// <summary>
        /// Set by LoadAsync, also when nothing is stored yet; an instance created otherwise must
        /// use SaveTo, since Save passes null and throws.
        /// </summary>
        private IKeyValueStorage? _storage;
        
        internal static async Task<HubspotSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(@"config.json").ConfigureAwait(false))
            {
                // Stored JSON is trusted to deserialize; a value of null JSON would make this null
                // despite the suppression.
                var settings = JObject.Parse(await storage.GetString(@"config.json").ConfigureAwait(false)).ToObject<HubspotSettings>()!;
                settings._storage = storage;
                return settings;
            }
            
            return new HubspotSettings { _storage = storage };
        }
        
        /// <summary>
        /// Ignores its argument; nothing is read from the JSON here.
        /// </summary>
        internal HubspotSettings(JObject json)
        {
        }

        internal HubspotSettings()
        {
        }

        /// <summary>
        /// Personal Access Token to authenticate against HubSpot API
        /// </summary>
        public string? ApiKey { get; set; }

        /// <summary>
        /// OAuth Access Token to authenticate against HubSpot API
        /// </summary>
        public string? AccessToken { get; set; }

        /// <summary>
        /// When this user last synced companies
        /// </summary>
        public DateTimeOffset LastCompanyCache { get; set; }

        /// <summary>
        /// When this user last synced people
        /// </summary>
        public DateTimeOffset LastContactCache { get; set; }

        public CustomObjectSettings[]? CustomObjects { get; set; }

        /// <summary>
        /// UUID of the HubSpot owner of this account, to be used when creating records
        /// </summary>
        public string? OwnerId { get; set; }

        /// <summary>
        /// Email address of the HubSpot owner of this account, to be used when searching for this user's contacts
        /// </summary>
        public string? OwnerEmailAddress { get; set; }

        /// <summary>
        /// Some DialOut apps require that we ignore the real number and insert our own
        /// If so, we fall back to 555-0100...0107 (US recommended values because they don't actually exist)
        /// </summary>
        public bool EnableCustomPhoneNumbers { get; set; }

        #region Hubspot API optimizations - these are all replaced by Hubspot:HubspotSearch resource. Not being used.

        /// <summary>
        /// When set to TRUE, company start/end searches will insert wildcards at start and end of the search string, which can
        /// be very slow (10,000 calls may take minutes or even hours).
        /// When set to FALSE, company start/end searches will look at only 7 or 10-digit versions of caller ID's number match.
        /// </summary>
        public bool UseInefficientCompanyTelSearch { get; set; } = true;

        #endregion

        #region Entity toggles
        
        /// <summary>
        /// Enable caching and Get-By-Number for contacts & leads
        /// </summary>
        public bool Contacts { get; set; } = true;

        /// <summary>
        /// Enable caching and Get-By-Number for companies
        /// </summary>
        public bool Companies { get; set; } = true;
        
        #endregion
        
        #region JSON serialization

        /// <summary>
        /// A file without a Version field is read as CurrentVersion rather than 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        internal Task Save()
        {
            return SaveTo(_storage);
        }
        
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString(@"config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }

        #endregion
    }
}
