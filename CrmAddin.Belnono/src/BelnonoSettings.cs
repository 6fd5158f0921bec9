/*
 * Add-in settings, stored as indented JSON under one storage key. LoadAsync keeps the storage it
 * read from, so Save can write back there, while SaveTo writes to storage that the caller
 * supplies.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Belnono
{
    internal class BelnonoSettings
    {
        internal const int CurrentVersion = 1;

        private const string _configKey = "config.json";

        public string ApiUrl { get; set; }
        public string AppUrl { get; set; }
        public string Username { get; set; }
        public string AppPassword { get; set; }
        public string AuthToken { get; set; }
        /// <summary>
        /// Set only when LoadAsync finds stored JSON. It is internal, so it is not serialized. On a
        /// new instance it is null, and Save then throws.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Populate fills in a missing Version with the type default, 0. This is lower than
        /// CurrentVersion, so the add-in upgrades and saves such settings.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string[] EnabledRecordTypeNames { get; set; } = BelnonoAddin.SupportedRecordTypeNames;

        internal static async Task<BelnonoSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(_configKey).ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString(_configKey).ConfigureAwait(false)).ToObject<BelnonoSettings>();
                settings.Storage = storage;
                return settings;
            }

            // A missing key gives defaults with no Storage, at CurrentVersion and with all record
            // types enabled.
            return new BelnonoSettings();
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            var serzr = JsonSerializer.CreateDefault();
            return storage.SetString(_configKey, JObject.FromObject(this, serzr).ToString(Formatting.Indented));
        }
    }
}
