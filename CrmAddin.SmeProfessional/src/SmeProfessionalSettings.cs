/*
 * Holds the add-in's version, API key and enabled record type names. These are persisted as
 * indented JSON under the key config.json in the host's key-value storage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SmeProfessional
{
    class SmeProfessionalSettings
    {        
        public const int CurrentVersion = 1;

        public const string BaseUrl = "https://home.smelogin.co.uk/";
        public const string ApiPath = "api/v1.7.0/";
        /// <summary>
        /// The REST client is built with this base address plus the versioned API path.
        /// </summary>
        public const string BaseAPIUrl = BaseUrl + ApiPath;

        /// <summary>
        /// When config.json exists, the stored Storage is attached so that Save works; otherwise
        /// defaults come back with the same Storage attached, so Save works for them too.
        /// </summary>
        internal static async Task<SmeProfessionalSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<SmeProfessionalSettings>();

                settings.Storage = storage;

                return settings;
            }

            return new SmeProfessionalSettings { Storage = storage };
        }

        /// <summary>
        /// Populate makes a Version that is missing from the JSON read as 0 rather than
        /// CurrentVersion, so the add-in treats such settings as needing an upgrade.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string ApiKey { get; set; }

        /// <summary>
        /// Defaults to the same array instance as SupportedRecordTypeNames.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = SmeProfessionalAddin.SupportedRecordTypeNames;

        /// <summary>
        /// Internal, so Json.NET's default contract leaves it out of the saved JSON.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var js = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, js);

            return storage.SetString("config.json", json.ToString(Formatting.Indented));
        }
    }
}
