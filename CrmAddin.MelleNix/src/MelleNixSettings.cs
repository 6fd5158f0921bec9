/*
 * Holds the addin settings as one indented JSON string under the "config.json" key; LoadAsync
 * reads that string and SaveTo writes it. LoadAsync keeps the storage it read from, so Save can
 * write back. An instance made with new, including the one LoadAsync returns when the key is
 * missing, has no storage, and Save on it throws ArgumentNullException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MelleNix
{
    internal class MelleNixSettings
    {
        internal const int CurrentVersion = 1;

        private const string Entry = "config.json";

        private readonly string ProductionUrl = "https://api.example/webhooks/telephony/";
        private readonly string AcceptanceUrl = "https://acc-api.example/webhooks/telephony/";

        /// <summary>
        /// The checkbox picks the base URL; unchecked means production.
        /// </summary>
        public string ApiBase => AcceptanceEnvironment ? AcceptanceUrl : ProductionUrl;

        public string APIKey { get; set; }
        public string UserEmail { get; set; }

        public bool AcceptanceEnvironment { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Defaults to every supported type; a list stored in the JSON replaces it.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = MelleNixAddin.SupportedRecordTypeNames;

        internal static async Task<MelleNixSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(Entry).ConfigureAwait(false))
            {
                var entry = await storage.GetString(Entry).ConfigureAwait(false);
                // The stored text must be a JSON object; JObject.Parse throws otherwise.
                var settings = JObject.Parse(entry).ToObject<MelleNixSettings>();
                settings.Storage = storage;
                return settings;
            }
            else
                return new MelleNixSettings();
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            // All public readable properties are written, ApiBase included. ApiBase has no setter,
            // so it is recomputed on read, and the internal Storage is not written.
            return storage.SetString(Entry, JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
