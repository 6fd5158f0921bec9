using System;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ScholarPack
{
    internal class ScholarPackSettings
    {
        /// <summary>
        /// Bump when the stored layout changes; settings saved before the Version field existed
        /// load as this value because of the Populate handling below.
        /// </summary>
        internal const int CurrentVersion = 1;

        internal const int ApiPageSize = 100;

        /// <summary>
        /// Get the API domain of either production or UAT depending on the config
        /// </summary>
        public string ApiDomain => !Sandbox ? "services.scholarpack.co.uk" : "sandbox.scholarpack.co.uk";

        /// <summary>
        /// get the Client ID from either production or UAT depending on the config
        /// </summary>
        public string ClientId => !Sandbox ? ProductionClientId : SandboxClientId;

        /// <summary>
        /// get the Client secret from either production or UAT depending on the config
        /// </summary>
        public string ClientSecret => !Sandbox ? ProductionClientSecret : SandboxClientSecret;

        /// <summary>
        /// Populate fills a missing "Version" in older config.json with the default rather than
        /// leaving zero.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// With no stored config, returns defaults on the same storage, so Save() can write them
        /// there.
        /// </summary>
        internal static async Task<ScholarPackSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                // Field initializers run before deserialization, so client ids and secrets come
                // from branding unless config.json overrides them.
                var instance = json.ToObject<ScholarPackSettings>();
                instance.Storage = storage;
                return instance;
            }
            else
            {
                return new ScholarPackSettings { Storage = storage };
            }
        }

        private string ProductionClientId = Branding.Current.TryGetStringOrDefault("CrmScholarPackProductionClientId", "");
        private string SandboxClientId = Branding.Current.TryGetStringOrDefault("CrmScholarPackSandboxClientId", "");
        public string ProductionClientSecret = Branding.Current.TryGetStringOrDefault("CrmScholarPackProductionClientSecret", "");
        public string SandboxClientSecret = Branding.Current.TryGetStringOrDefault("CrmScholarPackSandboxClientSecret", "");

        public string OAuthTokens { get; set; }
        public bool Sandbox { get; set; }
        /// <summary>
        /// Defaults to every supported record type, so a new install lists all of them until the
        /// user narrows the set.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = ScholarPackAddin.SupportedRecordTypeNames;

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        /// <summary>
        /// Writes the whole object, including public secret fields and tokens, as indented JSON
        /// under the same key LoadAsync reads.
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
