/*
 * Stores the add-in's settings as indented JSON under a single key in a key-value store and reads
 * them back. LoadAsync parses the stored JSON into an instance and attaches the storage, so Save
 * can later write back to the same place. If the storage is null or the key is absent, it returns
 * defaults with no storage attached, and Save then throws until SaveTo is given a store.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoRecruit
{
    internal class ZohoRecruitSettings
    {
        public const int CurrentVersion = 2;

        private const string ConfigKeyName = "config.json";

        private string _location;

        internal static async Task<ZohoRecruitSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (storage != null && await storage.HasKey(ConfigKeyName).ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString(ConfigKeyName).ConfigureAwait(false)).ToObject<ZohoRecruitSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new ZohoRecruitSettings();
        }
        
        [JsonProperty, Obsolete("Use EnabledModuleNames instead. This is only kept so existing configs can be upgraded and continue working.", false)]
        internal ZohoRecruitModule[] Modules { get; set; }
        /// <summary>
        /// Old configs can still fill Modules on load, but it is never written back, because this
        /// returns false.
        /// </summary>
        public bool ShouldSerializeModules() => false;

        [JsonProperty]
        internal string[] EnabledModuleNames { get; set; }

        [JsonProperty]
        internal string Location { 
            get
            {
                // A missing or empty location falls back to "us".
                if (!string.IsNullOrEmpty(_location))
                    return _location;
                return "us";
            }
            // Assigning null keeps the previous value instead of clearing it.
            set { _location = value ?? _location; }
        }

        [JsonProperty]
        internal string ClientId { get; set; }

        [JsonProperty]
        internal string ClientSecret { get; set; }

        [JsonProperty]
        internal string Tokens { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = ZohoRecruitSettings.CurrentVersion;

        internal IKeyValueStorage Storage { get; private set; }

        internal ZohoRecruitSettings(JObject json)
        {
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            var jsonSerializer = JsonSerializer.CreateDefault();
            // Storage is not written out, since it is neither public nor marked with JsonProperty.
            return storage.SetString(ConfigKeyName, JObject.FromObject(this, jsonSerializer).ToString(Formatting.Indented));
        }

        internal ZohoRecruitSettings()
        {
        }
    }
}
