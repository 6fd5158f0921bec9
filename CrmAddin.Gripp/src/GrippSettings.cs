/*
 * Holds the add-in's Gripp connection settings and stores them as JSON under the config.json key
 * of a key-value storage. LoadAsync deserializes that key if it exists, or builds default
 * settings, and remembers the storage either way. Save writes back to that same storage, while
 * SaveTo writes a copy to any other storage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gripp
{
    internal class GrippSettings
    {
        internal const int CurrentVersion = 1;
        internal const int MaxCachePageSize = 250;
        internal const string ApiUrl = "https://api.gripp.com/public/api3.php";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Without a stored file, defaults are returned on the same storage, so Save on that
        /// instance writes there.
        /// </summary>
        internal static async Task<GrippSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var storedConfiguration = await storage.GetString("config.json").ConfigureAwait(false);
                JObject json = JObject.Parse(storedConfiguration);
                var settings = json.ToObject<GrippSettings>();
                settings.Storage = storage;
                return settings;
            }
            return new GrippSettings { Storage = storage };
        }

        public string Domain { get; set; }
        public string ApiKey { get; set; }
        /// <summary>
        /// By default every supported record type is enabled; a list in the stored JSON replaces
        /// it.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = GrippAddin.SupportedRecordTypeNames;
        public bool IncludeInactive { get; set; } = true;

        /// <summary>
        /// Only LoadAsync sets this, so an instance created with new has null storage, and its Save
        /// throws ArgumentNullException through SaveTo.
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
            // Only public properties are written; Storage is internal, so it is not persisted.
            JObject json = JObject.FromObject(this, serializer);
            return storage.SetString("config.json", json.ToString());
        }
    }
}
