/*
 * Holds the add-in's settings and stores them as indented JSON under one key of a key-value
 * storage. LoadAsync deserializes that entry and remembers the storage so Save can write back to
 * it. ApiBase builds the webservice address from Account and Staging.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.OptifiNow
{
    internal class OptifiNowSettings
    {
        internal const int CurrentVersion = 1;
        private const string ConfigFileName = "config.json";
        /// <summary>
        /// The account name fills {0} in either address.
        /// </summary>
        private string ProductionUrl = "https://api.optifinow.com/{0}/webservice/";
        private string StagingUrl = "https://staging.optifinow.com/{0}/webservice/";

        public string ApiBase
        {
            get
            {
                if (this.Staging)
                {
                    return string.Format(StagingUrl, Account);
                }
                return string.Format(ProductionUrl, Account);
            }
        }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        internal static async Task<OptifiNowSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigFileName).ConfigureAwait(false))
            {
                var json = await storage.GetString(ConfigFileName).ConfigureAwait(false);
                var settings = JObject.Parse(json).ToObject<OptifiNowSettings>();
                settings.Storage = storage;
                return settings;
            }

            // With no stored entry, defaults come back with no Storage attached, so calling Save
            // on them throws ArgumentNullException.
            return new OptifiNowSettings();
        }

        public string Account { get; set; }
        public string LookupUsername { get; set; }
        public string LookupPassword { get; set; }
        public string CallerUsername { get; set; }
        public string CallerPassword { get; set; }
        public bool Staging { get; set; }
        /// <summary>
        /// Internal, so the default serializer leaves it out of the stored JSON.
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
            // Public properties are written, including the read-only ApiBase, which is ignored
            // when read back because it has no setter.
            return storage.SetString(ConfigFileName, JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
