using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ServiceTitan
{
    // Persisted as JSON under the key config.json; ContinuationTokens keeps, per cached resource, where its next export starts.
    internal class ServiceTitanSettings
    {
        private const string ConfigKey = "config.json";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;

        public string TenantId { get; set; } = "";

        public string ClientId { get; set; } = "";

        public string ClientSecret { get; set; } = "";

        public string AppKey { get; set; } = "";

        public Dictionary<string, string> ContinuationTokens { get; set; } = new Dictionary<string, string>();

        internal static async Task<ServiceTitanSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey(ConfigKey).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<ServiceTitanSettings>()
                : new ServiceTitanSettings();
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
