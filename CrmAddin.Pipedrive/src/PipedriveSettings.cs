using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Pipedrive
{
    // Persisted as JSON under the key config.json.
    internal class PipedriveSettings
    {
        private const string ConfigKey = "config.json";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;

        public string ApiKey { get; set; } = "";

        internal static async Task<PipedriveSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey(ConfigKey).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<PipedriveSettings>()
                : new PipedriveSettings();
            settings._storage = storage;
            return settings;
        }

        private IKeyValueStorage _storage;

        internal Task Save() => SaveTo(_storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKey, JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
