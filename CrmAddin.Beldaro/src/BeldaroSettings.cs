/*
 * Settings for the add-in, stored as indented JSON under the key "config.json" in key-value
 * storage. Defaults are inbound direction, external scope, the Ringing state only, and version 1.
 * LoadAsync deserializes the stored object and keeps its storage so Save can write back. A missing
 * key or a new instance has no storage attached.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CrmAddin.Common.Events;
using IXRIRIX.Common.Storage;

#pragma warning disable 1591

namespace CrmAddin.Beldaro
{
    internal class BeldaroSettings : EventSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<BeldaroSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<BeldaroSettings>();
                // Storage is set after deserialization; it is internal, so the default serializer
                // neither reads nor writes it.
                settings.Storage = storage;
                return settings;
            }
            return new BeldaroSettings();
        }
        
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public override string Direction { get; set; } = "Inbound";

        public override string Scope { get; set; } = "External";

        public override string[] CallTypes { get; set; } = new string [] { "Ringing" };

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Throws ArgumentNullException unless this instance came from LoadAsync with the key
        /// present, since only then is Storage set.
        /// </summary>
        internal Task Save()
        {
            return SaveTo(this.Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            // The whole object is rewritten under the one key each time, replacing any earlier
            // JSON.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
