/*
 * Keeps the addin's call filter settings and their version as one indented JSON string under the
 * storage key "config.json". LoadAsync deserializes that string and remembers the storage it came
 * from, so a later Save writes back there, while SaveTo writes to whichever storage it is given.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Zalnelor
{
    class ZalnelorSettings : EventSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<ZalnelorSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var configString = await storage.GetString("config.json").ConfigureAwait(false);

                var settings = JObject.Parse(configString).ToObject<ZalnelorSettings>();
                // Only settings loaded from an existing key get a Storage; the new instance
                // returned below keeps it null, so Save on it makes SaveTo throw
                // ArgumentNullException.
                settings.Storage = storage;
                return settings;
            }
            return new ZalnelorSettings();
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            var serialized = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", serialized);
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        
        /// <summary>
        /// These initial values apply to a new instance and to any property missing from the stored
        /// JSON.
        /// </summary>
        public override string Direction { get; set; } = "Inbound";

        public override string Scope { get; set; } = "External";

        public override string[] CallTypes { get; set; } = new[] { "Ringing" };
    }
}
