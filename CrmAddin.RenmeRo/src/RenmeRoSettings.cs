/*
 * Holds the addin's settings as indented JSON under one storage key: window title, version stamp
 * and event filter, with direction and scope fixed to All. LoadAsync deserializes stored JSON, or
 * returns defaults when the key is absent, and remembers the storage so Save can write back.
 */
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RenmeRo
{
    internal class RenmeRoSettings : EventSettings
    {
        internal const int CurrentVersion = 1;
        private const string ConfigFileName = "config.json";
        /// <summary>
        /// Populate makes the deserializer fill a Version absent from the JSON with a default;
        /// UpgradeSettingsAsync compares it with CurrentVersion.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string AppTitle { get; set; }

        public override string Direction => "All";
        public override string Scope => "All";

        public override string[] CallTypes { get; set; } = { "Ringing", "Connected" };

        internal IXRIRIX.Common.Storage.IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Storage is set only by LoadAsync when the key existed; otherwise it is null and SaveTo
        /// throws ArgumentNullException.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) throw new System.ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            var parsed = JObject.FromObject(this, serializer);
            var serialized = parsed.ToString(Formatting.Indented);

            return storage.SetString(ConfigFileName, serialized);
        }
        /// <summary>
        /// storage must be non-null; both callers check before calling.
        /// </summary>
        internal static async Task<RenmeRoSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigFileName).ConfigureAwait(false))
            {
                var json = await storage.GetString(ConfigFileName).ConfigureAwait(false);
                var parsed = JObject.Parse(json);
                var settings = parsed.ToObject<RenmeRoSettings>();
                settings.Storage = storage;
                return settings;
            }
            return new RenmeRoSettings();
        }
    }
}
