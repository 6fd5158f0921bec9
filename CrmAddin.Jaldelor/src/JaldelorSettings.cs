/*
 * Holds the add-in's URL, token, extension and schema version. It reads them from and writes them
 * to the JSON string under the config.json key of a key-value storage.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Jaldelor
{
    internal class JaldelorSettings
    {
        internal const int CurrentVersion = 1;
        internal IKeyValueStorage Storage { get; private set; } = null;
        /// <summary>
        /// With no default attribute, Populate fills the int default 0 when stored JSON lacks
        /// Version. UpgradeSettingsAsync then raises that 0 to 1.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;
        public string Url { get; set; }
        public string Token { get; set; }
        public string Extension { get; set; }

        internal static async Task<JaldelorSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                JObject json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                JaldelorSettings settings = json.ToObject<JaldelorSettings>();
                // Storage is set only on this path, so Save works only for settings read from an
                // existing key. Other instances throw ArgumentNullException there and must use
                // SaveTo.
                settings.Storage = storage;
                return settings;
            }
            return new JaldelorSettings();
        }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            return storage
                .SetString(
                    "config.json",
                    JObject.FromObject(this, serializer)
                        .ToString(Formatting.Indented)
                );
        }
    }
}
