/*
 * Persists the VinSolutions configuration as one indented JSON document under the key
 * 'config.json' in key-value storage. LoadAsync reads it, remembers the storage so later Save
 * calls write back to the same place, and fills missing credentials from branding. SaveTo writes
 * the whole object. The IsProduction flag selects which base address and API keys the computed
 * properties return, so this one flag switches the whole environment.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.VinSolutions
{
    /// <summary>
    /// VinSolutions Settings.
    /// </summary>
    class VinSolutionsSettings
    {
        /// <summary>
        /// APIBase picks one of these base addresses according to IsProduction; TokenEndPoint does
        /// not depend on the flag.
        /// </summary>
        public static string SANDBOX_API_BASE = "https://sandbox.api.vinsolutions.com";
        public static string PRODUCTION_API_BASE = "https://api.vinsolutions.com";
        public static string TokenEndPoint = "https://authentication.vinsolutions.com/connect/token";
        /// <summary>
        /// The current version of the settings object.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        [JsonProperty]
        public string ClientId { get; set; }
        [JsonProperty]
        public string Secret { get; set; }
        [JsonProperty]
        public string SandboxContactApiKey { get; set; }
        [JsonProperty]
        public string ProductionContactApiKey { get; set; }
        [JsonProperty]
        public string SandboxCallApiKey { get; set; }
        [JsonProperty]
        public string ProductionCallApiKey { get; set; }
        [JsonProperty]
        public string ProviderName { get; set; }
        [JsonProperty]
        public string DealerId { get; set; }
        [JsonProperty]
        public string UserId { get; set; }
        [JsonProperty]
        public string DDI { get; set; }
        [JsonProperty]
        public string Token { get; set; }
        /// <summary>
        /// Each pair of keys is stored separately, and these properties read the one for the active
        /// environment; for example, IsProduction false gives SandboxContactApiKey.
        /// </summary>
        public string ContactApiKey => IsProduction ? ProductionContactApiKey : SandboxContactApiKey;
        public string CallApiKey => IsProduction ? ProductionCallApiKey : SandboxCallApiKey;
        public string APIBase => IsProduction? PRODUCTION_API_BASE : SANDBOX_API_BASE;

        /// <summary>
        /// Gets the storage that was used to load the settings from. 
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }
        

        /// <summary>
        /// Gets or sets the version of the settings object.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        
        /// <summary>
        /// Gets or sets a value indicating whether production crm.
        /// </summary>
        /// <value>The is production.</value>
        [JsonProperty]
        public bool IsProduction { get; set; } = true;
        /// <summary>
        /// Defaults to the plural name of every supported type, the same list the config screen
        /// falls back to.
        /// </summary>
        public string[] EnabledEntityTypeNames { get; set; } =
            VinSolutionsAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

        /// <summary>
        /// Initializes a new instance of the <see cref="VinSolutionsSettings"/> class.
        /// </summary>
        /// <param name="json">The json.</param>
        internal VinSolutionsSettings(JObject json)
        {

        }
        /// <summary>
        /// Returns fresh defaults, with no storage attached, when the key is absent.
        /// </summary>
        internal static async Task<VinSolutionsSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<VinSolutionsSettings>();

                // Storage must be set before the Save call below, which writes through it.
                settings.Storage = storage;
                // A saved dealer with no client id gets the branding credentials, and the result
                // is written back at once so later loads find them.
                if (!string.IsNullOrEmpty(settings.DealerId) && string.IsNullOrEmpty(settings.ClientId))
                {
                    settings.TryGetSettingsFromBranding();
                    await settings.Save().ConfigureAwait(false);
                }

                return settings;
            }
            else
            {
                //No Settings Saved
                return new VinSolutionsSettings();
            }

        }
        /// <summary>
        /// Writes to the storage this object was loaded from, and throws ArgumentNullException when
        /// it was never loaded.
        /// </summary>
        internal Task Save()
        {
            return SaveTo(Storage);
        }

        /// <summary>
        /// Saves the current settings to a specific storage.
        /// </summary>
        /// <param name="storage">The storage to be saved to.</param>
        /// <returns>The Task object for this asynchronous action.</returns>
        /// <exception cref="T:System.ArgumentNullException">Storage is null.</exception>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Checked up front so a missing storage fails before any serialization.
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            JsonSerializer serializer = JsonSerializer.CreateDefault();

            // Serializes the whole object, indented, replacing any previous document under the
            // same key.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
        internal VinSolutionsSettings()
        {

        }
        internal JObject ToJObject()
        {
            return JObject.FromObject(new
            {

            });

        }
        /// <summary>
        /// Overwrites every credential and the provider name from branding, using an empty string
        /// for each missing key; DealerId, UserId, DDI and Token are left as they are.
        /// </summary>
        public void TryGetSettingsFromBranding()
        {

            ClientId = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsClientId", string.Empty);
            Secret = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsSecret", string.Empty);
            SandboxContactApiKey = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsSandboxContactApi", string.Empty);
            SandboxCallApiKey = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsSandboxCallApi", string.Empty);
            ProductionContactApiKey = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsProductionContactApi", string.Empty);
            ProductionCallApiKey = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsProductionCallApi", string.Empty);
            ProviderName = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsProviderName", string.Empty);
        }
    }
}
