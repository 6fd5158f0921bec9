/*
 * Holds the add-in's saved settings and reads and writes them as indented JSON under the key
 * "config.json" in a key-value storage. LoadAsync turns the stored JSON into settings, or returns
 * defaults when the key is absent, and keeps the storage so that Save can write back to it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Vantagepoint
{
    class VantagepointSettings
    {
        internal const int CurrentVersion = 1;
        /// <summary>
        /// The cursor treats any page shorter than this as the last one.
        /// </summary>
        internal const int CachePageSize = 200;

        internal static async Task<VantagepointSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<VantagepointSettings>();
                // Storage is not serialized, so it is set again here; new instances below are
                // given it too.
                settings.Storage = storage;
                return settings;
            }

            return new VantagepointSettings { Storage = storage };
        }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string Url { get; set; }
        public string OAuthTokens { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// A default value makes the cursor fetch every record of that type.
        /// </summary>
        public DateTime LastFirmCache { get; set; }
        public DateTime LastEmployeeCache { get; set; }
        public DateTime LastContactCache { get; set; }
        public DateTime LastCacheUtc { get; set; }
        public string ConnectedDatabase { get; set; }
        public string ConnectedUser { get; set; }

        /// <summary>
        /// When the JSON lacks this key, the initializer keeps every supported name.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = VantagepointAddin.SupportedRecordTypeNames;

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Needs Storage from LoadAsync. A settings object made with new has none, so SaveTo throws
        /// ArgumentNullException.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            var serializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, serializer);
            return storage.SetString("config.json", json.ToString(Formatting.Indented));
        }
    }
}
