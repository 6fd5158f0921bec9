/*
 * Holds the launcher settings and reads and writes them as indented JSON under the config.json key
 * of the given storage. Settings loaded from that key remember their storage, so Save writes back
 * to it. Defaults created when the key or the storage is absent have no storage, and Save on them
 * throws.
 */
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Solvito {
    internal class SolvitoSettings : EventSettings {
        internal const int CurrentVersion = 1;

        internal static async Task<SolvitoSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var settings = JObject.Parse(json).ToObject<SolvitoSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new SolvitoSettings();
        }

        /// <summary>
        /// Populate makes a Version that is missing from the JSON come back as 0 rather than
        /// CurrentVersion, which lets the addin detect and upgrade such files.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Direction and Scope have no setter here and always return All.
        /// </summary>
        public override string Direction { get { return "All"; } }
        public override string Scope { get { return "All"; } }
        public string ExePath { get; set; } = @"C:\Program Files (x86)\solvito\CRM\bin\SOLVITO_Tel.exe";
        public override string[] CallTypes { get; set; } = new[] {"Ringing", "Connected"};
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() { return SaveTo(Storage); }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new System.ArgumentNullException(nameof(storage));
            }

            JsonSerializer serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
