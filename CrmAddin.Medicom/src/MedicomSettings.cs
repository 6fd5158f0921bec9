/*
 * Keeps the add-in's settings as one indented JSON document under the key "config.json" in the
 * host's key-value storage. LoadAsync parses that document, or returns fresh defaults when the key
 * is absent, and records the storage so Save can write back to it. Direction and Scope are fixed
 * by getter-only overrides, while CallTypes defaults to one entry and can be stored.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Medicom
{
    internal class MedicomSettings : EventSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<MedicomSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Only a missing key gives defaults. A present but malformed document makes
            // JObject.Parse throw.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                JObject json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));

                var settings = json.ToObject<MedicomSettings>();
                // Only settings loaded from storage get a Storage, which Save needs.
                settings.Storage = storage;

                return settings;
            }
            // These defaults have no Storage, so Save on them throws ArgumentNullException.
            return new MedicomSettings();
        }

        /// <summary>
        /// Populate decides what Version holds when the stored JSON lacks it. UpgradeSettingsAsync
        /// then compares that value with CurrentVersion.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string EndpointURL { get; set; }

        public string ApiKey { get; set; }

        public override string[] CallTypes { get; set; } = new[] { "Connected" };

        public string UserId { get; set; }

        public override string Direction => "Inbound";
        public override string Scope => "All";

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Writes back to the storage recorded by LoadAsync.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }



            var serializer = JsonSerializer.CreateDefault();

            // The whole object is written, including the fixed Direction and Scope. Storage is
            // internal and is not serialized by the default serializer.
            var json = JObject.FromObject(this, serializer);

            return storage.SetString("config.json", json.ToString(Newtonsoft.Json.Formatting.Indented));
        }
    }
}
