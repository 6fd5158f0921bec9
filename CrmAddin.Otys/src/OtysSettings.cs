/*
 * Otys add-in settings, stored as indented JSON under the key "config.json" in a key-value store.
 * LoadAsync reads them and remembers the storage. Save writes back to that same storage, and
 * SaveTo writes to any given storage.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Otys
{
    internal class OtysSettings
    {
        public const int CurrentVersion = 1;
        public const string ApiBaseUrl = "https://ows.otys.nl/jservice.php";

        /// <summary>
        /// A file without Version loads as CurrentVersion. The initializer runs before Json.NET
        /// fills in the properties it finds.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Version { get; set; } = CurrentVersion;

        public string[] EnabledRecordTypeNames { get; set; } = OtysAddin.SupportedRecordTypeNames;

        [JsonProperty]
        public string ApiKey { get; set; }

        [JsonProperty]
        public string Subdomain { get; set; }

        /// <summary>
        /// Not serialized: it is internal and has no JsonProperty attribute. Only LoadAsync sets
        /// it, so Save on an instance made with new throws ArgumentNullException.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<OtysSettings> LoadAsync(IKeyValueStorage storage)
        {
            // With no saved file the defaults are returned, bound to the given storage.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<OtysSettings>();
                settings.Storage = storage;
                return settings;
            }
            return new OtysSettings { Storage = storage };
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
