/*
 * Holds the add-in's persisted settings and the fixed API constants, stored as indented JSON under
 * one storage key. Load and save go through the storage the settings were loaded from. The cursor
 * updates the cache times and saves them during a sync.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.JobAdder
{
    class JobAdderSettings
    {
        /// <summary>
        /// Used both as the Limit of list requests and as the cursor's default batch size.
        /// </summary>
        public const int ApiPageSize = 100;
        public const string ApiBase = "https://api.jobadder.com/v2/";
        public const string AuthBaseUrl = "https://id.jobadder.com/connect";

        public static string ClientId
        {
            // Both credentials come from branding strings and are empty when the brand does not
            // define them.
            get => Branding.Current.TryGetStringOrDefault("CrmJobAdderClientIdString", "");
        }

        public static string ClientSecret
        {
            get => Branding.Current.TryGetStringOrDefault("CrmJobAdderSecretString", "");
        }

        /// <summary>
        /// Settings loaded from storage keep that storage, so Save can write back; a missing key
        /// gives defaults on the same storage.
        /// </summary>
        internal static async Task<JobAdderSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (! await storage.HasKey(StorageKey).ConfigureAwait(false))
            {
                return new JobAdderSettings { Storage = storage };
            }

            var result = JObject.Parse(await storage.GetString(StorageKey).ConfigureAwait(false)).ToObject<JobAdderSettings>();
            result.Storage = storage;

            return result;
        }

        /// <summary>
        /// A stored JSON without Version gets the type's default, 0, on load.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        public string[] EnabledRecordTypeNames { get; set; }

        public string OAuthTokens { get; set; }

        public string Instance { get; set; }

        /// <summary>
        /// The instance name becomes the subdomain of the web app host.
        /// </summary>
        public string AppBase { get => $"https://{Instance}.jobadder.com"; }

        public bool IncludePictures { get; set; }

        public DateTime LastCacheUtc { get; set; }

        public DateTime LastCacheResetUtc { get; set; }

        /// <summary>
        /// Internal, so the default serializer does not write it to the JSON.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            // Settings created without storage throw ArgumentNullException here.
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, serializer);

            return storage.SetString(StorageKey, json.ToString(Formatting.Indented));
        }

        const string StorageKey = "config.json";

        internal const int CurrentVersion = 1;
    }
}
