/*
 * Keeps the addin's settings as a single JSON document under the "config.json" key. LoadAsync
 * returns the stored values, or defaults when the key is absent, and both results remember the
 * storage so Save can write back to it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Carerix
{
    internal class CarerixSettings
    {
        public const int CurrentVersion = 1;

        internal static async Task<CarerixSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var result = JObject.Parse(json).ToObject<CarerixSettings>();
                // Storage is kept so Save writes back to the same place; a new instance gets it too.
                result._storage = storage;
                return result;
            }
            return new CarerixSettings { _storage = storage };
        }
        private IKeyValueStorage _storage;

        internal CarerixSettings() { }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public DateTime LastCacheUtc { get; set; }
        public string SystemName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Defaults to every supported type. A stored JSON null replaces the default, which is why
        /// the form falls back to all types when the list is null.
        /// </summary>
        public string[] EnabledEntityTypeNames { get; set; } = CarerixAddin.SupportedEntityTypes.Select((et) => et.PluralName).ToArray();
        public string ActivityTypeId { get; set; }
        public string ActivityStatusId { get; set; }
        public string ActivityOwnerId { get; set; }

        internal Task Save() => SaveTo(_storage);

        /// <summary>
        /// The JSON is indented and includes every public property, LastCacheUtc among them, so
        /// saving the form also saves the current cache mark.
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            var serializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }
    }
}
