using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Acumatica
{
    /// <summary>
    /// Connection settings and sync state, stored as indented JSON under the key config.json.
    /// </summary>
    internal class AcumaticaSettings
    {
        public int Version { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Instance { get; set; }
        public bool PopAccountInsteadOfCustomer { get; set; }
        public string OAuthTokens { get; set; }
        public string[] EnabledRecordTypeNames { get; set; } = AcumaticaAddin.SupportedRecordTypeNames;
        public DateTime LastCacheUtc { get; set; }

        // The contract-based REST endpoint and the token endpoint of the instance.
        internal string APIBaseUrl => Instance?.TrimEnd('/') + "/entity/Default/20.200.001/";
        internal string TokenUrl => Instance?.TrimEnd('/') + "/identity/connect/token";

        internal static async Task<AcumaticaSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey("config.json").ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<AcumaticaSettings>()
                : new AcumaticaSettings();
            settings.Storage = storage;
            return settings;
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString("config.json", JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString(Formatting.Indented));
        }
    }
}
