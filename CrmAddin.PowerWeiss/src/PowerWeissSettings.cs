/*
 * Holds the call-event filter settings, stored as indented JSON under the key "config.json".
 * LoadAsync deserializes that entry and remembers its storage, so Save can write back to the same
 * place. A missing key yields defaults with no storage attached. Direction and Scope are fixed at
 * "All", and CallTypes defaults to Ringing and Connected.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using CrmAddin.Common.Events;

namespace CrmAddin.PowerWeiss
{
    internal class PowerWeissSettings : EventSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<PowerWeissSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json")
                             .ConfigureAwait(false))
            {
                var cfg = JObject
                          .Parse(await storage.GetString("config.json")
                                              .ConfigureAwait(false))
                          .ToObject<PowerWeissSettings>();

                // Storage is internal and so not part of the JSON; it is attached after
                // deserializing.
                cfg.Storage = storage;

                return cfg;
            }

            return new PowerWeissSettings();
        }

        /// <summary>
        /// With Populate, a Version missing from the JSON becomes 0, which is below CurrentVersion
        /// and so triggers the upgrade in the addin.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Getter-only overrides, so these stay "All" whatever the stored JSON contains.
        /// </summary>
        public override string Direction => "All";

        public override string Scope => "All";

        public override string[] CallTypes { get; set; } = { "Ringing", "Connected" };

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Settings created without storage cannot be saved through Save, because Storage is
            // still null there.
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();

            // Overwrites the whole "config.json" entry with the current state, including the fixed
            // Direction and Scope.
            return storage.SetString("config.json", JObject.FromObject(this, serializer)
                                                      .ToString(Formatting.Indented));
        }
    }
}
