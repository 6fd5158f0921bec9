using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Weclapp
{
    /// <summary>
    /// Add-in configuration, saved as JSON under the "config.json" key.
    /// </summary>
    internal class WeclappSettings
    {
        #region Constants

        internal const int DefaultQueryPageSize = 100;
        internal const int CurrentVersion = 1;

        #endregion

        #region JSON Properties

        /// <summary>
        /// Populate fills in CurrentVersion when the stored JSON has no Version.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string Tenant { get; set; }

        public string ApiToken { get; set; }

        public string[] EnabledRecordTypeNames { get; set; } = WeclappAddin.SupportedRecordTypeNames;

        // weclapp struggles to get the count of objects sometimes which will cause the caching to abort,
        // I guess because it counts too many objects at once and exceeds some limit.
        // To work around this we will keep track of the latest query per-object and store the last modified timestamp, that way
        // we can incrementally cache without requiring knowledge of the total object count.
        public ConcurrentDictionary<string, long> LastModifiedTimestamp { get; set; } = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// Defaults to DateTime.MinValue, which is always older than 7 days, so a full refresh is
        /// forced on first use.
        /// </summary>
        public DateTime FirstCacheUtc { get; set; }

        #endregion

        #region Static Methods

        internal static async Task<WeclappSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (!await storage.HasKey("config.json").ConfigureAwait(false))
            {
                return new WeclappSettings { Storage = storage };
            }

            var json = await storage.GetString("config.json").ConfigureAwait(false);
            // Json.NET deserialization skips internal members, so Storage must be set again after
            // loading.
            var result = JObject.Parse(json).ToObject<WeclappSettings>();

            result.Storage = storage;

            return result;
        }

        #endregion

        #region Members

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            JsonSerializer serializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }

        // Store the storage object so we can continue to save state (used by background caching task which lives longer than the config page).
        internal IKeyValueStorage Storage { get; private set; }

        #endregion
    }
}
