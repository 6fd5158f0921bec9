using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Redtail
{
    /// <summary>
    /// Persisted as JSON under the key config.json. The API key is the product's own, read from the branding.
    /// </summary>
    internal class RedtailSettings
    {
        private const string ConfigKey = "config.json";

        public int Version { get; set; } = 1;

        public string Username { get; set; } = "";

        public string Password { get; set; } = "";

        /// <summary>
        /// Talks to Redtail's review (development) server instead of the production one.
        /// </summary>
        public bool DevEnvironment { get; set; }

        public string[] EnabledRecordTypeNames { get; set; } = RedtailAddin.SupportedRecordTypeNames;

        internal string GetDefaultBaseUrl() => DevEnvironment
            ? "https://review.crm.redtailtechnology.com/api/public/v1/"
            : "https://crm.redtailtechnology.com/api/public/v1/";

        internal string GetDefaultApiKey() => Branding.Current.TryGetStringOrDefault("CrmRedtailApiKeyString", "");

        internal static async Task<RedtailSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigKey).ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<RedtailSettings>();
                settings.Storage = storage;
                return settings;
            }
            return new RedtailSettings { Storage = storage };
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString(ConfigKey, JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString());
        }
    }
}
