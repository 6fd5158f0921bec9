/*
 * Holds the add-in's saved settings as one indented JSON document under a single storage key.
 * LoadAsync reads it and remembers the storage it came from, Save writes back to that storage, and
 * SaveTo writes to any given storage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.QuickBooksOnline
{
    internal class QuickBooksOnlineSettings
    {
        public const int CurrentVersion = 1;
        private const string ConfigFileName = "config.json";

        #region Load and save
        /// <summary>
        /// Storage must not be null; the add-in and the configuration screen check this before
        /// calling.
        /// </summary>
        internal static async Task<QuickBooksOnlineSettings> LoadAsync(IKeyValueStorage storage)
        {
            // A missing key gives defaults that still save to the given storage.
            if (await storage.HasKey(ConfigFileName).ConfigureAwait(false))
            {
                var content = await storage.GetString(ConfigFileName).ConfigureAwait(false);
                var json = JObject.Parse(content);
                var settings = json.ToObject<QuickBooksOnlineSettings>();
                settings.Storage = storage;
                return settings;
            }
            return new QuickBooksOnlineSettings { Storage = storage };
        }

        internal Task Save()
        {
            return SaveTo(this.Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            var jsonSerializer = JsonSerializer.CreateDefault();
            // Only public members are written, so the internal Storage property is not serialized.
            return storage.SetString(ConfigFileName, JObject.FromObject(this, jsonSerializer).ToString(Formatting.Indented));
        }
        #endregion

        /// <summary>
        /// Populate fills a missing Version with the int default 0 rather than the initializer, so
        /// files written without a version read as below CurrentVersion and get upgraded.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string OAuthTokens { get; set; }
        public bool Sandbox { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// By default this is the same array instance as SupportedRecordTypeNames.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = QuickBooksOnlineAddin.SupportedRecordTypeNames;

        // The storage we're loaded from
        internal IKeyValueStorage Storage { get; private set; }
    }
}
