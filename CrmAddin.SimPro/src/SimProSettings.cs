/*
 * Holds the add-in's settings and persists them as indented JSON under the config.json key of a
 * key-value store. LoadAsync rebuilds an instance from that key, or uses defaults when it is
 * absent, and attaches the store that Save later writes back to.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SimPro
{
    internal class SimProSettings
    {
        public const int CurrentVersion = 1;

        /// <summary>
        /// Json.NET serializes public fields by default, so this URL template is saved and reloaded
        /// too.
        /// </summary>
        public string APIBaseUrl = "https://{0}.simprosuite.com/api/v1.0/";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        [JsonProperty]
        public string AccessToken { get; set; }
        public string[] EnabledRecordTypeNames { get; set; } = SimProAddin.SupportedRecordTypeNames;
        [JsonProperty]
        public string Subdomain { get; set; }
        [JsonProperty]
        public string CompanyId { get; set; }

        /// <summary>
        /// Not serialized because it is internal; LoadAsync attaches it after deserializing.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<SimProSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var str = await storage.GetString("config.json").ConfigureAwait(false);
                var cfg = JObject.Parse(str);
                var retVal = cfg.ToObject<SimProSettings>();
                retVal.Storage = storage;
                return retVal;
            }
            else
            {
                return new SimProSettings { Storage = storage };
            }
        }

        /// <summary>
        /// Throws ArgumentNullException on an instance whose Storage was never set by LoadAsync.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var j = JObject.FromObject(this, JsonSerializer.CreateDefault());
            return storage.SetString("config.json", j.ToString(Newtonsoft.Json.Formatting.Indented));
        }
    }
}
