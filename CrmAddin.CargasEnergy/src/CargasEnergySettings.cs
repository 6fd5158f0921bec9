/*
 * Holds the add-in's settings and persists them as indented JSON under the "config.json" key of a
 * key-value store. LoadAsync deserializes the stored JSON and remembers the store, so a later Save
 * writes back to the same place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.CargasEnergy
{
    class CargasEnergySettings
    {
        internal const int CurrentVersion = 1;

        public const string InstanceUrl = "https://crm-instance.example/cargasenergy";

        internal static async Task<CargasEnergySettings> LoadAsync(IKeyValueStorage storage)
        {
            // When nothing has been stored yet, the defaults are returned with no Storage
            // attached. In that case Save throws ArgumentNullException, and SaveTo must be given a
            // store.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var conf = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<CargasEnergySettings>();
                conf.Storage = storage;
                return conf;
            }
            else
            {
                return new CargasEnergySettings();
            }
        }

        /// <summary>
        /// The API base URL is derived from the fixed instance URL rather than stored.
        /// </summary>
        public string ApiBaseUrl { get { return InstanceUrl + "/API/"; } }

        public string ApiKey { get; set; }

        public string Username { get; set; }

        public string DefaultCustomerType { get; set; }

        public string DefaultDivison { get; set; }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Both lookups default to on, so each search result costs extra API calls per customer
        /// unless they are turned off.
        /// </summary>
        public bool LookupCustomerDetail { get; set; } = true;

        public bool LookupCustomerPhones { get; set; } = true;

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            // A default serializer writes all public properties of this object under the same key
            // that LoadAsync reads.
            var json = JsonSerializer.CreateDefault();
            return storage.SetString("config.json",
                JObject.FromObject(this, json).ToString(Formatting.Indented));
        }
    }
}
