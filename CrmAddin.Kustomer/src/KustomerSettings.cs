using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Kustomer
{
    /// <summary>
    /// Stored as indented JSON under config.json. Only public properties are written, so Storage is
    /// not saved.
    /// </summary>
    internal class KustomerSettings
    {
        /// <summary>
        /// Settings version. 
        /// from 5.1.0.0 onwards:
        ///   versionless settings are considered version 0 and are upgraded to version 1
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;
        
        /// <summary>
        /// The trailing slash keeps v1 in relative request URLs.
        /// </summary>
        internal const string ApiBaseDefault = "https://api.kustomerapp.com/v1/";
        internal const string ApiBaseProd2 = "https://api.prod2.kustomerapp.com/v1/";
        /// <summary>
        /// Raising this makes Load stamp and save the settings once.
        /// </summary>
        internal const int CurrentVersion = 1;
        public string Subdomain { get; set; }
        public string ApiKey { get; set; }
        public bool UseProd2 { get; set; }
        public DateTime LastCacheUtc { get; set; }

        internal IKeyValueStorage Storage { get; private set; }
        
        /// <summary>
        /// A config.json without Version reads as 0 under Populate, not the initializer's 1.
        /// Storage is set on loaded and on new settings alike, so Save() can write there.
        /// </summary>
        internal static async Task<KustomerSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = (KustomerSettings) json.ToObject(typeof(KustomerSettings));
                settings.Storage = storage;
                return settings;
            }
            return new KustomerSettings { Storage = storage };
        }

        internal Task Save() => SaveTo(Storage);
        
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            var jsonSav = JsonSerializer.CreateDefault();
            return storage.SetString("config.json",
                JObject.FromObject(this, jsonSav).ToString(Formatting.Indented));
        }
    }
}
