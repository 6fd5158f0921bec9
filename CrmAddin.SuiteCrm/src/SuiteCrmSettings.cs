using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SuiteCrm
{
    internal class SuiteCrmSettings
    {
        // Page size for the cursor and for searches that filter on the client.
        internal const int CachePageSize = 100;

        [JsonProperty]
        public string Url { get; set; }
        [JsonProperty]
        public string ClientId { get; set; }
        [JsonProperty]
        public string ClientSecret { get; set; }
        [JsonProperty]
        public string OAuthTokens { get; set; }
        [JsonProperty]
        public int Version { get; set; }
        [JsonProperty]
        public string[] EnabledModuleIds { get; set; } = { "Accounts", "Contacts", "Leads", "Prospects" };
        [JsonProperty]
        public bool UseFilterOperatorWorkaround { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        internal static Uri GetV8Url(string url) => new Uri(url.AddSuffix("/") + "Api/V8/");

        internal static Uri GetAccessTokenUrl(string url) => new Uri(url.AddSuffix("/") + "Api/access_token");

        internal static async Task<SuiteCrmSettings> LoadAsync(IKeyValueStorage storage)
        {
            var settings = await storage.HasKey("config.json").ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<SuiteCrmSettings>()
                : new SuiteCrmSettings();
            settings.Storage = storage;
            return settings;
        }

        internal Task Save() => Storage == null ? Task.CompletedTask : SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            Storage = storage;
            return storage.SetString("config.json", JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
