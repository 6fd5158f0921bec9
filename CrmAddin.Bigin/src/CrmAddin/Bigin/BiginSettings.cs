using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Bigin
{
    internal class BiginSettings
    {
        private const string ConfigKeyName = "config.json";

        internal static async Task<BiginSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey(ConfigKeyName).ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString(ConfigKeyName).ConfigureAwait(false)).ToObject<BiginSettings>()
                : new BiginSettings();
            settings.Storage = storage;
            return settings;
        }

        public string[] EnabledEntityTypeNames { get; set; } = BiginAddin.SupportedModules.Select(m => m.PluralName).ToArray();

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        // The Zoho data centre ("us", "eu", ...) of the signed-in account.
        public string Location { get; set; }

        public string Tokens { get; set; }

        public int Version { get; set; }

        [JsonIgnore]
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKeyName, JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
