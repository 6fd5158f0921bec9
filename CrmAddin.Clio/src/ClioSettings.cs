/*
 * Holds the add-in's persisted settings and reads and writes them as JSON under the config.json
 * key of a key-value store. An instance loaded from storage remembers that store, so Save can
 * write back without being given it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Clio
{
    class ClioSettings
    {
        internal static async Task<ClioSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var ret = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<ClioSettings>();
                ret.Storage = storage;
                return ret;
            }
            // Without the key, defaults are returned with Storage null, so Save throws
            // ArgumentNullException and only SaveTo can be used.
            return new ClioSettings();
        }

        public string Url { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Tokens { get; set; }
        public string TelSearchStyle { get; set; }

        public const int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Not written to the JSON, since Json.NET serializes only public members by default.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }

        /// <summary>
        /// Defaults to both entity types, matching the configuration screen.
        /// </summary>
        public string[] EnabledEntityTypeNames { get; set; } = new string[] { "People", "Companies" };
    }
}
