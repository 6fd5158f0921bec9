using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Opendental
{
    /// <summary>
    /// Connection and cache state persisted as indented JSON under the key "config.json".
    /// </summary>
    internal class OpendentalSettings
    {
        /// <summary>
        /// Bump when the stored structure changes in a way that needs checking on load.
        /// </summary>
        internal const int CurrentVersion = 1;

        /// <summary>
        /// Page size for API calls to OD's API
        /// </summary>
        internal const int ApiPageSize = 100;

        /// <summary>
        /// The base url of OD's API v1
        /// </summary>
        internal const string ApiBaseUrl = "https://api.opendental.com/api/v1/";

        /// <summary>
        /// Loads the settings from 'storage'.
        /// </summary>
        internal static async Task<OpendentalSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Create a new settings object
            if (!await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // A fresh instance keeps the storage too, so Save can write it there.
                return new OpendentalSettings { Storage = storage };
            }

            // Load and deserialize the settings
            var json = await storage.GetString("config.json").ConfigureAwait(false);
            // Storage is not serialized, so it is reattached after loading for Save to work.
            var settings = JObject.Parse(json).ToObject<OpendentalSettings>();
            settings.Storage = storage;
            return settings;
        }

        /// <summary>
        /// The critical version of this structure. It is used to determine if the structure is up-to-date.
        ///
        /// 1: 04/04/2024 Initial version
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        /// <summary>
        /// The enabled record type names. E.g. ["Account", "Person"]
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; }

        /// <summary>
        /// Customer API key
        /// </summary>
        public string CustomerApiKey { get; set; }

        /// <summary>
        /// Developer key
        /// </summary>
        public string DeveloperKey { get; set; }

        /// <summary>
        /// OD EXE path
        /// </summary>
        public string EXEPath { get; set; }

        /// <summary>
        /// API username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// API password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The last dateTimeUtc the cache was completed.
        /// </summary>
        public DateTime LastCacheUtc { get; set; }

        /// <summary>
        /// The last dateTimeUtc the cached was reset (dumped).
        /// </summary>
        public DateTime LastCacheResetUtc { get; set; }

        /// <summary>
        /// Set only by LoadAsync.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return this.SaveTo(this.Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) { throw new ArgumentNullException(nameof(storage)); }

            var serializer = JsonSerializer.CreateDefault();
            // Every public property, including keys and password, is written to the store.
            var json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }
    }
}
