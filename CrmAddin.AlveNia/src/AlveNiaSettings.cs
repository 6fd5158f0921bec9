/*
 * Persists the addin's version, API token and base URL as indented JSON under the key config.json
 * in a key-value storage, remembering which storage it came from so Save can write back there.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXRIRIX.Common.Storage;

namespace CrmAddin.AlveNia
{
    internal class AlveNiaSettings
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        internal const int CurrentVersion = 1;

        internal static async Task<AlveNiaSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Without a stored file the defaults are returned with the storage attached.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var aggSettings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<AlveNiaSettings>();
                // Storage is internal and therefore not part of the JSON, so it is attached after
                // deserialising.
                aggSettings.Storage = storage;
                return aggSettings;
            }

            return new AlveNiaSettings { Storage = storage };
        }

        public string ApiToken { get; set; }

        public string BaseUrl { get; set; }
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            // Throws ArgumentNullException when the settings were created without storage.
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            var jsonObj = JObject.FromObject(this, serializer);
            return storage.SetString("config.json", jsonObj.ToString(Formatting.Indented));
        }
    }
}
