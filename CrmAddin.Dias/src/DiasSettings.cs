/*
 * Holds the add-in's persisted settings on top of the shared event filters and stores them as
 * indented JSON under the key "config.json". LoadAsync deserializes that key, attaching the
 * storage so Save can write back. If the key is missing it returns defaults without storage, so
 * such an object needs SaveTo with explicit storage.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Dias
{
    internal class DiasSettings : EventSettings
    {
        /// <summary>
        /// The current version of the settings and logic.
        /// Used for upgrade detection.
        /// </summary>
        internal const int CurrentVersion = 1;

        internal static async Task<DiasSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var content = await storage.GetString("config.json").ConfigureAwait(false);
                var jObject = JObject.Parse(content);
                var result = jObject.ToObject<DiasSettings>();
                result.Storage = storage;
                return result;
            }
            // This object has no Storage, so calling Save on it throws ArgumentNullException.
            return new DiasSettings 
            {
                Direction = "All",
                Scope = "External",
                CallTypes = new[] { "Ringing" } // when not configured, default to ringing as that's the old behaviour
            };
        }

        /// <summary>
        /// With Populate, a stored config lacking Version is read as 0 rather than the initializer
        /// value. It then compares below CurrentVersion, and the add-in rewrites it on load.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string CsvFilePath { get; set; }
        public string ToeDiaPath { get; set; }
        public DateTime LastCacheUtc { get; set; }

        /// <summary>
        /// Being internal, it is left out of the JSON by the default serializer.
        /// </summary>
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

            var serializer = JsonSerializer.CreateDefault();
            var content = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", content);
        }
    }
}
