/*
 * Persists the pop mode and the per-record-type override URLs as indented JSON under the key
 * config.json in a key-value store. LoadAsync reads and binds that JSON, or returns defaults when
 * the key is absent; SaveTo writes the whole object back under the same key.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Salesforce.OpenCti
{
    internal class SalesforceOpenCtiSettings
    {
        internal const int CurrentVersion = 1;

        private IKeyValueStorage _storage;

        /// <summary>
        /// Only settings read from an existing key keep the storage. Defaults returned for a
        /// missing key have no _storage, so calling Save on them passes null to SaveTo, which
        /// throws ArgumentNullException.
        /// </summary>
        internal static async Task<SalesforceOpenCtiSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var cfg = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false))
                    .ToObject<SalesforceOpenCtiSettings>();
                cfg._storage = storage;
                return cfg;
            }
            else
            {
                return new SalesforceOpenCtiSettings();
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

#nullable enable

        [JsonProperty]
        public bool PopViaOpenCTI { get; set; }

        [JsonProperty]
        public string ContactOverrideUrl { get; set; } = "";

        [JsonProperty]
        public string AccountOverrideUrl { get; set; } = "";

        [JsonProperty]
        public string LeadOverrideUrl { get; set; } = "";

#nullable restore

        /// <summary>
        /// Writes back to the storage recorded by LoadAsync.
        /// </summary>
        internal Task Save() => SaveTo(_storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            var serializer = JsonSerializer.CreateDefault();
            // Overwrites config.json completely on each save; CreateDefault also applies any
            // global JsonConvert.DefaultSettings.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
