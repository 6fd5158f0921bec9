using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Mindbody
{
    // The connection settings, kept as one JSON document under "config.json".
    internal class MindbodySettings
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        public string ApiKey { get; set; }

        public string SiteId { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<MindbodySettings> LoadAsync(IKeyValueStorage storage)
        {
            if (!await storage.HasKey("config.json").ConfigureAwait(false))
            {
                return new MindbodySettings { Storage = storage };
            }
            var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<MindbodySettings>();
            settings.Storage = storage;
            return settings;
        }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            return storage.SetString("config.json", JObject.FromObject(this, JsonSerializer.CreateDefault()).ToString(Formatting.Indented));
        }
    }
}
