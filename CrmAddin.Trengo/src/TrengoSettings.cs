/*
 * Stores the add-in settings as one indented JSON document under a single key. LoadAsync returns
 * defaults when the key is missing. Otherwise it deserializes the stored JSON and remembers the
 * storage, so that Save can write back to it. SaveTo serializes the current values to any given
 * storage.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Trengo
{
    internal class TrengoSettings
    {
        private const string ConfigKey = "config.json";

        public static readonly int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        
        public string ApiKey { get; set; } = "";

        public string SipChannelToken { get; set; } = "";
        
        public string MyExtension { get; set; } = "";
        
        public string MyPhoneNumber { get; set; } = "";

        internal static async Task<TrengoSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigKey).ConfigureAwait(false))
            {
                // Properties absent from the stored JSON keep their initializer values, such as
                // empty strings.
                var settings = JObject.Parse(await storage.GetString(ConfigKey).ConfigureAwait(false)).ToObject<TrengoSettings>();
                settings.Storage = storage;
                return settings;
            }

            // Storage stays null here, so calling Save on this instance throws from SaveTo's null
            // check.
            return new TrengoSettings();
        }

        internal IKeyValueStorage Storage { get; private set; }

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
            // Only public properties are serialized by default, so the internal Storage property
            // is left out of the JSON.
            var obj = JObject.FromObject(this, serializer);
            return storage.SetString(ConfigKey, obj.ToString(Formatting.Indented));
        }
    }
}
