using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Freshsales
{
    // The add-in's settings, kept as JSON under "config.json" in its storage.
    internal class FreshsalesSettings
    {
        public int Version { get; set; }
        public string ApiKey { get; set; }
        public string BundleAlias { get; set; }
        public string[] EnabledRecordTypeNames { get; set; } = FreshsalesAddin.SupportedRecordTypeNames;

        [JsonIgnore]
        internal string PopBaseUrl => $"https://{BundleAlias}.freshsales.io/";

        [JsonIgnore]
        internal string ApiBaseUrl => PopBaseUrl + "api/";

        private IKeyValueStorage _storage;

        internal static async Task<FreshsalesSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey("config.json").ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<FreshsalesSettings>()
                : new FreshsalesSettings();
            settings._storage = storage;
            return settings;
        }

        internal Task Save() => SaveTo(_storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString("config.json", JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
