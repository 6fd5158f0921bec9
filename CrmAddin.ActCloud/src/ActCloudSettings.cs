using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ActCloud
{
    // Persisted as JSON under the key config.json; Token is the Act! Web API bearer token of the last sign-in.
    internal class ActCloudSettings
    {
        private const string ConfigKey = "config.json";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;

        public string Url { get; set; } = "";

        public string Username { get; set; } = "";

        public string Password { get; set; } = "";

        public string Database { get; set; } = "";

        public string Token { get; set; }

        public string[] EnabledRecordTypeNames { get; set; } = ActCloudAddin.SupportedRecordTypeNames;

        internal static async Task<ActCloudSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey(ConfigKey).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<ActCloudSettings>()
                : new ActCloudSettings();
            settings._storage = storage;
            return settings;
        }

        private IKeyValueStorage _storage;

        internal Task Save() => _storage == null ? Task.CompletedTask : SaveTo(_storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKey, JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
