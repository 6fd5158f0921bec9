using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Xero.Accounting
{
    // Persisted as JSON under the key config.json.
    internal class XeroSettings
    {
        private const string ConfigKey = "config.json";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;

        public string ClientId { get; set; } = "";

        public string ClientSecret { get; set; } = "";

        internal static async Task<XeroSettings> LoadAsync(IKeyValueStorage storage) =>
            await storage.HasKey(ConfigKey).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<XeroSettings>()
                : new XeroSettings();

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKey, JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
