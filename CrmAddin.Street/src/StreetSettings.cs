/*
 * Holds the persisted add-in settings: the access token, demo flag, enabled record type names and
 * the cache timestamps that drive incremental syncing. LoadAsync reads them from the config.json
 * key of the given storage and remembers that storage. Save writes the whole object back there as
 * indented JSON.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Street
{
    internal class StreetSettings
    {
        /// <summary>
        /// A listing page with fewer items than this is taken as the last page.
        /// </summary>
        internal const int ApiPageSize = 100;
        internal const int CurrentVersion = 1;

        /// <summary>
        /// DemoInstance adds a host prefix. ApiBaseUrl extends AppBaseUrl, so both follow the flag.
        /// </summary>
        public string AppBaseUrl => "https://" + (DemoInstance ? "demo." : "") + "street.co.uk/";
        public string ApiBaseUrl => AppBaseUrl + "open-api/v1/";

        internal static async Task<StreetSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false))
                                      .ToObject<StreetSettings>();
                // Storage is not public, so deserialization does not set it. It is reattached so
                // Save can write back to the same store.
                settings.Storage = storage;

                return settings;
            }

            // A fresh instance keeps the storage too, so Save can write it there; its
            // dates are MinValue, which makes the first cursor run a resync.
            return new StreetSettings { Storage = storage };
        }
        
        /// <summary>
        /// Populate makes a missing Version read as its default, 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }
        
        public string[] EnabledRecordTypeNames { get; set; }
        public string AccessToken { get; set; }
        public bool DemoInstance { get; set; }
        
        public DateTime LastCacheUtc { get; set; }
        public DateTime LastCacheResetUtc { get; set; }

        internal IKeyValueStorage Storage { get; private set; }


        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // A null store makes this throw, for example when settings were created directly
            // instead of through LoadAsync.
            if (storage == null) throw new ArgumentNullException(nameof(storage));

            // Every public property is written, the two URL properties included, under the key
            // LoadAsync reads.
            return storage.SetString("config.json", 
                                     JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString(Newtonsoft.Json.Formatting.Indented));
        }
    }
}
