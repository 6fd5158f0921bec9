using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ModMed
{
    internal class ModMedSettings
    {
        /// <summary>
        /// Records requested per API page; the cursor also uses it to detect the last page.
        /// </summary>
        public const int ApiPageSize = 50;
        private readonly string StagingBaseUrl = "https://stage.ema.ema.md";
        private readonly string PracticeBaseUrl = "https://practice.ema.ema.md";
        private readonly string ProductionBaseUrl = "https://ema.ema.md";

        internal const int CurrentVersion = 1;

        /// <summary>
        /// Throws for any SystemType other than Staging, Practice or Production, including null.
        /// </summary>
        private string BaseUrl
        {
            get
            {
                string baseUrl;
                switch (SystemType)
                {
                    case "Staging":
                        baseUrl = StagingBaseUrl;
                        break;

                    case "Practice":
                        baseUrl = PracticeBaseUrl;
                        break;

                    case "Production":
                        baseUrl = ProductionBaseUrl;
                        break;

                    default:
                        throw new Exception("Unknown System Type");
                }

                return baseUrl + "/firm/" + FirmUrlPrefix + "/ema";
            }
        }

        public string BaseApiUrl
        {
            get
            {
                return BaseUrl + "/fhir/v2/";
            }
        }

        public string OauthGrantUrl
        {
            get
            {
                return BaseUrl + "/ws/oauth2/grant";
            }
        }

        /// <summary>
        /// Load settings from storage
        /// </summary>
        internal static async Task<ModMedSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Settings are stored as JSON under the key "config.json"; the same key is written by
            // SaveTo.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var serialized = await storage.GetString("config.json").ConfigureAwait(false);
                var settings = JObject.Parse(serialized).ToObject<ModMedSettings>();
                settings.Storage = storage;
                return settings;
            }

            // New settings are given the storage as well, so Save can write them there.
            return new ModMedSettings { Storage = storage };
        }

        /// <summary>
        /// Populate fills Version with its default when the stored JSON lacks it.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        /// <summary>
        /// Username on remote system
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password on remote system
        /// </summary>
        public string Password { get; set; }

        public string APIKey { get; set; }

        /// <summary>
        /// Firm prefix which forms part of the URI on remote system
        /// </summary>
        public string FirmUrlPrefix { get; set; }

        /// <summary>
        /// Target Url for show object in other panel feature
        /// </summary>
        public string PopUrl { get; set; }

        public string ApptPopUrl { get; set; }

        /// <summary>
        /// Specify the system to be connected to.
        /// </summary>
        public string SystemType { get; set; }

        /// <summary>
        /// Useful information about since date of record changes
        /// </summary>
        [JsonProperty]
        public string Tokens { get; set; }

        /// <summary>
        /// The UTC time for which records were last cached
        /// </summary>
        public DateTime LastCacheUtc { get; set; }

        /// <summary>
        /// The UTC time for which the cache was last reset
        /// </summary>
        public DateTime LastCacheResetUtc { get; set; }

        /// <summary>
        /// Storage associated with settings
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Writes to the storage the settings were loaded from.
        /// </summary>
        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            string json = JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString();
            return storage.SetString("config.json", json);
        }
    }
}
