/*
 * Holds the add-in's persisted configuration as indented JSON under the key "config.json" in a
 * key-value storage. LoadAsync deserializes it and keeps the storage so that Save can write back.
 * When the key is missing, it returns defaults with no Storage, so Save on that instance throws
 * ArgumentNullException, while SaveTo still works.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Apex27
{
    internal class Apex27Settings
    {
        internal const int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string ApiKey { get; set; }
        public string Subdomain { get; set; }
        /// <summary>
        /// The default value means no delta filter, so the next cursor fetches everything.
        /// </summary>
        public DateTime LastCacheUtc { get; set; }
        public DateTime LastCacheResetUtc { get; set; }
        public string[] EnabledRecordTypeNames { get; set; } = Apex27Addin.SupportedRecordTypeNames;

        internal const string ApiBase = "https://api.apex27.co.uk/";
        /// <summary>
        /// Serves both as the list page size and as the end-of-data test: a page with fewer records
        /// than this is the last.
        /// </summary>
        internal const int CursorPageSize = 25;
        public string AppBaseUrl => $"https://{Subdomain}.apex27.co.uk/";

        internal static async Task<Apex27Settings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = Newtonsoft.Json.Linq.JObject.Parse(
                    await storage.GetString("config.json").ConfigureAwait(false)).ToObject<Apex27Settings>();
                // Set only on the loaded path, which Save relies on.
                settings.Storage = storage;
                return settings;
            }
            return new Apex27Settings();
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            var serializer = JsonSerializer.CreateDefault();
            // Serializes every public property, including the cache timestamps the cursor updates.
            return storage.SetString("config.json", Newtonsoft.Json.Linq.JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
