using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.LeadSquared
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    class LeadSquaredSettings
    {
        /// <summary>
        /// CurrentVersion is the settings format version this code writes.
        /// </summary>
        internal const int CurrentVersion = 1;

        // configurable
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        // the LeadSquared API key
        // see: https://leadsquared.com/best-demo-api-worlds-top-ranked-crm-software/#authenticate-rest-api-key
        public string AccessKey { get; set; }

        // the LeadSquared secrety key
        // see: https://leadsquared.com/best-demo-api-worlds-top-ranked-crm-software/#authenticate-rest-api-key
        public string SecretKey { get; set; }

        // the activity type to create telephone notes as
        // see: https://leadsquared.com/best-demo-api-worlds-top-ranked-crm-software/#create-note-or-activity
        public string NewActivityType { get; set; }

        // the PopHost to use
        // this is a per-team setting - it differs by geographic region
        // see: https://leadsquared.com/best-demo-api-worlds-top-ranked-crm-software/#general-url
        public string PopHost {get; set; }

        // the last time (UTC) the cache was refreshed
        public DateTime LastCacheUtc { get; set; }

        /// <summary>
        /// The last time (UTC) the cache was fully reset; the cursor forces a reset when this is
        /// more than 14 days ago.
        /// </summary>
        public DateTime LastCacheResetUtc {get; set;}

        // where to persist the settings
        // note - this is not serialized
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Throws if the settings were built without storage, since only LoadAsync sets Storage.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                throw new System.ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            // Everything public is written to the single "config.json" key, replacing the previous
            // contents.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }

        /// <summary>
        /// With no stored "config.json" a fresh instance with default values is returned, so
        /// LastCacheResetUtc is the minimum date and the first cursor resets the cache.
        /// </summary>
        internal static async Task<LeadSquaredSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var o = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));

                var settings = o.ToObject<LeadSquaredSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new LeadSquaredSettings { Storage = storage };
        }

        // note these sizes were chosen through benchmarking and comments should not be removed in the checked-in code
        // - 5k seems to be the sweet spot for LeadSquared
        // - ensure that the maximum PageSize supported by the API is used to reduce the total number of API calls
        // - changing this has the effect of changing our API polling strategy
        // - not required for the dynamic calling code but let's keep all constants and 'magic' values together
        public const int ApiPageSize = 5000;
        /// <summary>
        /// Fixed host used where the per-team PopHost is not applied.
        /// </summary>
        public const string ApiHost = "api-us11.leadsquared.com";
    }
}   
