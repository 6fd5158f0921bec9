/*
 * Holds the add-in's credentials, settings version and enabled record types, stored as indented
 * JSON under one storage key. LoadAsync reads and deserializes that key, or returns defaults, and
 * remembers the storage so Save can write back to it. SaveTo writes to whatever storage it is
 * given.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.RevIO
{
    internal class RevIOSettings
    {
        private const string StorageKey = "config.json";

        public const string APIBase = "https://restapi.rev.io/v1/";

        public const int CurrentVersion = 1;

        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public string Password { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = RevIOSettings.CurrentVersion;

        /// <summary>
        /// The default is the same array object as SupportedRecordTypeNames.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = RevIOAddin.SupportedRecordTypeNames;

        /// <summary>
        /// Not serialized, because Json.NET ignores non-public members by default.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<RevIOSettings> LoadAsync(IKeyValueStorage storage)
        {
            // When nothing is stored yet, the returned settings keep the storage too, so Save
            // can write them there.
            if (await storage.HasKey(StorageKey).ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString(StorageKey).ConfigureAwait(false));
                var settings = json.ToObject<RevIOSettings>();
                settings.Storage = storage;
                return settings;
            }
            return new RevIOSettings { Storage = storage };
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Save on settings created without a storage also throws here.
            if (storage == null) throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            // The whole object is written again, replacing any earlier value under the key.
            return storage.SetString(StorageKey, JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
