/*
 * Keeps the add-in's settings as indented JSON under the "config.json" key of a key-value storage.
 * LoadAsync reads and deserializes them when that key exists and remembers the storage, so Save
 * can write back to it.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Merlin
{
    internal class MerlinSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<MerlinSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<MerlinSettings>();
                settings.Storage = storage;
                return settings;
            }
            else
            {
                // With no stored config, Version is CurrentVersion, ConnectionString is null and
                // Storage is null, so SaveTo must be called before Save.
                return new MerlinSettings();
            }
        }

        /// <summary>
        /// Ignore leaves Version out only when it equals int's default of 0, so a Version of 1 is
        /// written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Version { get; set; } = CurrentVersion;

        public string ConnectionString { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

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
            // Rebinding Storage here makes later Save calls write to this same storage.
            Storage = storage;
            var serializer = JsonSerializer.CreateDefault();
            var jsonString = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", jsonString);
        }
    }
}
