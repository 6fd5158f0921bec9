/*
 * Keeps the add-in's settings as indented JSON under the "config.json" key of a key-value store.
 * LoadAsync reads that entry or builds defaults. In both cases it remembers the store, so Save
 * writes back to the same place, while SaveTo can write to any store.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.WebCrm
{
    internal class WebCrmSettings
    {
        public const int CurrentVersion = 1;

        /// <summary>
        /// Returns a settings object with Storage set, whether or not config.json exists, so Save
        /// can write back to it.
        /// </summary>
        internal static async Task<WebCrmSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // Properties missing from the stored JSON keep their initializer values, such as
                // the supported record type names.
                var config = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<WebCrmSettings>();
                config.Storage = storage;
                return config;
            }

            // Return default
            return new WebCrmSettings { Storage = storage };
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string AppToken { get; set; }

        public string[] EnabledRecordTypeNames { get; set; } = WebCrmAddin.SupportedRecordTypeNames;

        public DateTime LastCacheUtc { get; set; }

        public DateTime LastCacheResetUtc { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Throws ArgumentNullException when Storage was never set, as on an object made with new
        /// instead of LoadAsync.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            // Storage is an internal property, so the serializer leaves it out of the JSON.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
