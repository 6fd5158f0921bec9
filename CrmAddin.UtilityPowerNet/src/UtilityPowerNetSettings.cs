/*
 * Holds the host, port and schema version, stored as JSON under the single key "config.json".
 * LoadAsync returns defaults when the key is absent; otherwise it deserializes the JSON and
 * remembers the storage it came from so Save can write back there. SaveTo serializes the
 * JsonProperty members into that same key.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.UtilityPowerNet
{
    internal class UtilityPowerNetSettings
    {
        public const int CurrentVersion = 1;
        internal static async Task<UtilityPowerNetSettings> LoadAsync(IKeyValueStorage storage)
        {
            // With no stored key the result has null Storage and Version set to CurrentVersion.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var content = await storage.GetString("config.json")
                    .ConfigureAwait(false);

                var deserialized = JObject.Parse(content)
                    .ToObject<UtilityPowerNetSettings>();

                // Storage is internal and has no JsonProperty, so Json.NET neither reads nor
                // writes it; it is set here by hand.
                deserialized.Storage = storage;
                return deserialized;
            }

            return new UtilityPowerNetSettings();
        }
        [JsonProperty]
        public string Host { get; set; }
        [JsonProperty]
        public int Port { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Uses the storage recorded by LoadAsync; when none was recorded, SaveTo throws
        /// ArgumentNullException.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            var serializableJson = JObject.FromObject(this, serializer);

            return storage.SetString("config.json", serializableJson.ToString());
        }
        /// <summary>
        /// New instances start at CurrentVersion, so only settings read back with a lower stored
        /// value go through the addin's upgrade step.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
    }

}
