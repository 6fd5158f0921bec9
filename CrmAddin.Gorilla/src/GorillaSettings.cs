/*
 * Holds the add-in's connection settings, read from and written back to the "config.json" key of
 * the given storage as indented JSON. LoadAsync returns defaults when the key is missing, and in
 * both cases it attaches the storage that Save writes to.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gorilla
{
    internal class GorillaSettings
    {
        public const int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string ApiBase => $"https://{Subdomain}.gorillacrm.cc/api/telephone/";
        
        public string[] EnabledRecordTypeNames { get; set; } = GorillaAddin.SupportedRecordTypeNames;

        internal static async Task<GorillaSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var config = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                // The storage handle is attached so Save can write back; a fresh instance below
                // gets it as well.
                var parmesan = config.ToObject<GorillaSettings>();
                parmesan.Storage = storage;
                return parmesan;
            }
            else
            {
                return new GorillaSettings { Storage = storage };
            }
        }
            
        public string Subdomain { get; set; }

        public string ApiToken { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Save throws here on an instance whose storage was never attached, such as one not
            // made by LoadAsync.
            if (storage == null) throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();

            // Json.NET writes only public members by default, so the internal Storage property
            // stays out of the file.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
