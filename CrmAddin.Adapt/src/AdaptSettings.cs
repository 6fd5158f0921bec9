/*
 * Holds the add-in's connection and display settings and persists them as indented JSON under the
 * key config.json in a key-value store. LoadAsync deserializes the stored object and remembers the
 * store so Save can write back to it. When the key is absent, it returns default settings with no
 * store attached.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Adapt
{
    internal class AdaptSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<AdaptSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<AdaptSettings>();
                settings.Storage = storage;
                return settings;
            }

            // No Storage is set on this instance, so Save throws ArgumentNullException here and
            // SaveTo must be given a store.
            return new AdaptSettings();
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string BaseUrl { get; set; }

        public string Domain { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Profile { get; set; }

        public string Locale { get; set; }

        public string TimeZone { get; set; }

        public int DateFormat { get; set; }

        public int TimeFormat { get; set; }

        /// <summary>
        /// Internal, so the default serializer leaves it out of config.json.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }
        public string[] EnabledRecordTypeNames { get; set; } = AdaptAddin.SupportedRecordTypeNames;

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            var serializer = JsonSerializer.CreateDefault();
            // Writes to the same key that LoadAsync reads.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
