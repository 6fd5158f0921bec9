/*
 * Holds the add-in's configuration and persists it as indented JSON under the key config.json in a
 * key-value storage. LoadAsync deserializes that key, or returns defaults when the key is absent.
 * In both cases it remembers the storage, so that Save can later write back to the same place.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AgentOs
{
    internal class AgentOsSettings
    {
        internal const string IntegratorName = "Galnotec";
        internal const string ContactsApiPath = "v4/contacts/";
        /// <summary>
        /// Number of people requested per page when the cursor pages through a branch.
        /// </summary>
        internal const int CachePageSize = 1000;
        internal const int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string ApiUrl { get; set; }
        /// <summary>Used to access the api.</summary>
        public string ApiKey { get; set; }
        public string CompanyShortName { get; set; }
        /// <summary>The ids of the branches whose records are cached.</summary>
        public string[] Branches { get; set; }
        /// <summary>
        /// Defaults to every record type name the add-in supports.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = AgentOsAddin.SupportedRecordTypeNames;
        public bool IncludePersonContacts { get; set; }
        /// <summary>
        /// It is not public, so Json.NET's default serializer does not write it. LoadAsync sets it
        /// after deserializing.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>Loads saved settings.</summary>
        internal static async Task<AgentOsSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                JToken json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<AgentOsSettings>();
                settings.Storage = storage;
                return settings;
            }
            // With no saved key, every property keeps its initializer value.
            return new AgentOsSettings { Storage = storage };
        }

        /// <summary>Saves these settings to the default storage.</summary>
        internal Task Save() => SaveTo(Storage);

        /// <summary>Saves these settings to specified storage.</summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Save called on settings whose Storage was never set fails here.
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            var serializer = JsonSerializer.CreateDefault();
            JToken json = JObject.FromObject(this, serializer);
            // Overwrites any earlier saved value under the same key.
            return storage.SetString("config.json", json.ToString(Formatting.Indented));
        }
    }
}
