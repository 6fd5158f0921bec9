/*
 * Holds the add-in's connection settings and stores them as indented JSON under the key
 * "config.json". LoadAsync parses that entry and remembers the storage it came from, so Save can
 * write back there. When the key is absent, LoadAsync returns defaults with no storage attached.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Selnotor
{
    internal class SelnotorSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<SelnotorSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                string jsonGeneral = await storage.GetString("config.json").ConfigureAwait(false);
                JObject json = JObject.Parse(jsonGeneral);

                SelnotorSettings settings = json.ToObject<SelnotorSettings>();
                // Only settings read from storage get a Storage, and Save depends on it.
                settings.Storage = storage;
                return settings;
            }

            return new SelnotorSettings();
        }

        internal IKeyValueStorage Storage { get; private set; }
        /// <summary>
        /// With Populate and no DefaultValue attribute, Json.NET gives a missing Version the int
        /// default 0. Older files therefore load below CurrentVersion and are upgraded by the
        /// add-in.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Extension { get; set; }

        /// <summary>
        /// Saving settings that have no Storage reaches SaveTo with null, which throws
        /// ArgumentNullException.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            // The whole object, including Password, is serialized with the default serializer.
            // Storage is left out because it is not a public property.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
