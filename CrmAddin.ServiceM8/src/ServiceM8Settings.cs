/*
 * Add-in settings stored as one JSON string under the key config.json. LoadAsync parses that
 * string, or returns defaults when the key is missing, and remembers the storage only when it
 * parsed. Save writes back to that remembered storage; SaveTo writes to whichever storage it is
 * given.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ServiceM8
{
    internal class ServiceM8Settings
    {
        #region Constants
        /// <summary>
        /// CachePageSize is the page size the cursor uses when the caller sets a negative limit.
        /// </summary>
        internal const int CurrentVersion = 1,
                           CachePageSize = 500;

        internal const string ApiBaseUrl = "https://api.servicem8.com/api_1.0/";
        #endregion

        #region Properties
        /// <summary>
        /// Populate fills a missing Version during deserialization with the property's default,
        /// which for an int without a DefaultValue attribute is 0 rather than CurrentVersion. Older
        /// configs therefore show up as needing an upgrade.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = ServiceM8Settings.CurrentVersion;

        public string Username { get; set; }

        public string Password { get; set; }

        public string[] EnabledRecordTypeNames { get; set; } = ServiceM8Addin.SupportedRecordTypeNames;

        /// <summary>
        /// Not public, so the default serializer leaves it out of the saved JSON.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }
        #endregion

        #region Methods
        internal static async Task<ServiceM8Settings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var settings = JObject.Parse(json).ToObject<ServiceM8Settings>();
                // Only this path records the storage, which lets Save write back to the same
                // place.
                settings.Storage = storage;
                return settings;
            }
            return new ServiceM8Settings();
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();

            // Serializes the public properties: Version, the credentials and the enabled type
            // names.
            var json = JObject.FromObject(this, serializer).ToString();
            return storage.SetString("config.json", json);
        }
        #endregion
    }
}
