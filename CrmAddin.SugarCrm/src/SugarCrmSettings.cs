/*
 * Keeps the add-in's settings as indented JSON under the key "config.json" in a key-value storage.
 * LoadAsync reads and deserializes that entry and records the storage, so Save can write back to
 * the same place. When the key is absent, defaults are returned with no storage attached.
 */
namespace CrmAddin.SugarCrm {
    using System;
    using System.Threading.Tasks;
    using CrmAddin.SugarCrm.Api;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using IXRIRIX.Common.Storage;
    
    class SugarCrmSettings {
        public const int CurrentVersion = 4;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion; // Default to latest version

        #region Persisted Properties
        [JsonProperty]
        public string SiteUrl { get; set; }

        [JsonProperty]
        public string Tokens { get; set; }

        [JsonProperty]
        public SugarCrmModule[] Modules { get; set; }
        #endregion


        public string Username { get; set; }
        public string Password { get; set; }
        public string ModuleNames { get; set; }


        internal IKeyValueStorage Storage { get; private set; }

        internal SugarCrmSettings() {
        }

        internal static async Task<SugarCrmSettings> LoadAsync(IKeyValueStorage storage) {
            if (await storage.HasKey("config.json").ConfigureAwait(false)) {
                string configJson = await storage.GetString("config.json").ConfigureAwait(false);
                // Parse throws on malformed JSON. Storage is assigned after deserialization
                // because its setter is private.
                var config = JObject.Parse(configJson).ToObject<SugarCrmSettings>();
                config.Storage = storage;
                return config;
            } else
                return new SugarCrmSettings();
        }

        /// <summary>
        /// Uses the storage recorded by LoadAsync. For default settings this is null, so SaveTo
        /// throws ArgumentNullException.
        /// </summary>
        internal Task Save() {
            return SaveTo(this.Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage) {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            // CreateDefault applies any global JsonConvert.DefaultSettings to the output.
            var serializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }
    }
}
