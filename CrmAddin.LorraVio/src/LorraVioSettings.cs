/*
 * Holds the add-in's connection details, defaults for new records and download bookkeeping, and
 * persists them as indented JSON under the key "config.json" in a key-value storage. LoadAsync
 * returns the stored settings or a fresh default instance, in both cases keeping the storage so a
 * later Save writes back to the same place. API and app URLs are derived from server on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.LorraVio
{
    internal class LorraVioSettings
    {
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
        public const int CurrentVersion = 1;
        internal static IEnumerable<string> DefaultServers => new[]
        {
            "bmsemea.pridavex.com", // Note that we are NOT defaulting to https here! If we did, it would probably be mis-used as Settings.Server!
            "bms.pridavex.com"
        };

        /// <summary>
        /// server holds only a host name; the scheme, the api. prefix and the path are added here.
        /// </summary>
        public string BaseApiUrl => "https://api." + server + "/v2/";
        public string BaseAppUrl => "https://" + server + "/";

        public string AuthUrl => BaseApiUrl + "security/authenticate";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string server { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string tenant { get; set; }
        public DateTime LastCacheUtc { get; set; }
        public DateTime LastCacheResetUtc { get; set; }

        public string entityOwner { get; set; }
        public string activityPriority { get; set; }
        public string activityStatus { get; set; }
        public string accountAccountType { get; set; }
        public string accountBusinessType { get; set; }

        [JsonProperty()]
        public string Tokens { get; set; }
        public string[] EnabledRecordTypeNames { get; set; } = LorraVioAddin.SupportedRecordTypeNames;

        #region Static load from Storage

        /// <summary>
        /// A fresh instance keeps the storage too, so Save can write it there.
        /// </summary>
        internal static async Task<LorraVioSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // A property absent from the stored JSON keeps its initializer value, such as
                // EnabledRecordTypeNames.
                var settings = JObject.Parse(
                    await storage.GetString("config.json").ConfigureAwait(false))
                    .ToObject<LorraVioSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new LorraVioSettings { Storage = storage };
        }
        #endregion

        #region Save to Storage
        /// <summary>
        /// Not written to config.json, as Json.NET serializes only public members; the public
        /// read-only URL properties, by contrast, are written but ignored when loading.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Save on an instance not created by LoadAsync has no Storage and fails here.
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var srzr = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, srzr).ToString(Formatting.Indented));
        }
        #endregion
    }
}
