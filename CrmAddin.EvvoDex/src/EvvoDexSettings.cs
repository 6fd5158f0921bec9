using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.EvvoDex
{
    class EvvoDexSettings : EventSettings
    {
        /// <summary>
        /// Raise this when the stored format changes, so UpgradeSettingsAsync rewrites older files.
        /// </summary>
        internal const int CurrentVersion = 1;

        // Settings version
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string ServerUrl { get; set; }

        /// <summary>
        /// These defaults apply to a new settings object and to any properties missing from the
        /// stored file.
        /// </summary>
        public override string Direction { get; set; } = "None";
        public override string Scope { get; set; } = "All";

        public override string[] CallTypes { get; set; } = Array.Empty<string>();

        public override string[] CallDirections { get; set; } = Array.Empty<string>();



        // This is the storage we use for saving the settings.
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Asynchronously loads settings from a storage container.
        /// </summary>
        /// <param name="storage">A key/value storage.</param>
        /// <returns>
        /// If the storage doesn't yet contain any settings, it returns a set of default settings.
        /// Otherwise it returns the previously saved settings.
        /// </returns>
        internal static async Task<EvvoDexSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {


                JObject json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));


                // Storage is a non-public property, so it does not come from the JSON and is set
                // right after.
                EvvoDexSettings settings = json.ToObject<EvvoDexSettings>();
                settings.Storage = storage;

                return settings;
            }

            // Defaults returned here have no Storage, so Save on them throws. Use SaveTo instead.
            return new EvvoDexSettings();
        }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            // The whole object is written back as indented JSON under the same key that LoadAsync
            // reads.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));

        }
    }
}
