using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoDesk
{
    internal class ZohoDeskSettings
    {
        private const string ConfigKeyName = "config.json";

        internal static async Task<ZohoDeskSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey(ConfigKeyName).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKeyName).ConfigureAwait(false)).ToObject<ZohoDeskSettings>()
                : new ZohoDeskSettings();
            settings.Storage = storage;
            return settings;
        }

        [JsonProperty]
        internal string[] EnabledModuleNames { get; set; } = ZohoDeskAddin.DefaultModuleNames;

        [JsonProperty]
        internal string Location { get; set; } = "us";

        [JsonProperty]
        internal string ClientId { get; set; }

        [JsonProperty]
        internal string ClientSecret { get; set; }

        [JsonProperty]
        internal string Tokens { get; set; }

        [JsonProperty]
        internal string DepartmentIdForAutomaticCallLogs { get; set; }

        [JsonProperty]
        internal int Version { get; set; }

        internal IKeyValueStorage Storage { get; set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKeyName, JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
