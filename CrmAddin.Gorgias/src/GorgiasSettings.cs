using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gorgias
{
    // Persisted as JSON under the key config.json.
    internal class GorgiasSettings
    {
        public static readonly int CurrentVersion = 1;

        private const string ConfigKey = "config.json";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        // The account's subdomain: "acme" for https://acme.gorgias.com.
        public string Domain { get; set; } = "";

        public string Username { get; set; } = "";

        public string ApiKey { get; set; } = "";

        public string BaseUrl => $"https://{Domain}.gorgias.com/api/";

        public string AppUrl => $"https://{Domain}.gorgias.com/app/";

        internal static async Task<GorgiasSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey(ConfigKey).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<GorgiasSettings>()
                : new GorgiasSettings();
            settings.Storage = storage;
            return settings;
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKey, JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString(Formatting.Indented));
        }
    }
}
