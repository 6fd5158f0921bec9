using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Odoo
{
    /// <summary>
    /// Serialized as JSON under one key in the add-in storage.
    /// </summary>
    internal class OdooSettings
    {
        /// <summary>Current version of the settings file</summary>
        public const int CurrentVersion = 1;

        /// <summary>Loads settings from storage</summary>
        internal static async Task<OdooSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (!await storage.HasKey(FileName).ConfigureAwait(false))
                return new OdooSettings { _storage = storage };
            var json = await storage.GetString(FileName).ConfigureAwait(false);
            // Settings loaded from storage remember it, so Save() can write back without a storage
            // argument.
            var ret = JObject.Parse(json).ToObject<OdooSettings>();
            ret._storage = storage;
            return ret;
        }

        /// <summary>Object business models, which should be enabled</summary>
        public string[] EnabledModelNames { get; set; }

        /// <summary>Settings file version. Serializing</summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>Only active records should be fetched</summary>
        public bool ActiveOnly { get; set; } = true;

        /// <summary>Odoo instance URL</summary>
        public string Url { get; set; }

        /// <summary>Odoo database name</summary>
        public string Database { get; set; }

        /// <summary>Odoo username</summary>
        public string Username { get; set; }

        /// <summary>Odoo user password or API key</summary>
        public string Password { get; set; }
        // ------------------------- Implementation -------------------------

        /// <summary>Config file name in the storage</summary>
        private const string FileName = "config.json";

        /// <summary>Saves the config</summary>
        internal Task Save() => SaveTo(_storage);

        /// <summary>Saves the config to storage</summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
                throw new System.ArgumentNullException(nameof(storage));

            // Save settings
            var serializer = JsonSerializer.CreateDefault();
            // Every public property, Password included, goes into the JSON as plain text.
            var json = JObject.FromObject(this, serializer).ToString();
            return storage.SetString(FileName, json);
        }

        /// <summary>Storage backed by the settings</summary>
        private IKeyValueStorage _storage;

        /// <summary>
        /// Blocks creation from other assemblies; JSON deserialization still uses this constructor.
        /// </summary>
        internal OdooSettings() { }
    }
}
