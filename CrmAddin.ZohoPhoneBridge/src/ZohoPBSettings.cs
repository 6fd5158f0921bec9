using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoPhoneBridge
{
    /// <summary>
    /// Addin configuration
    /// </summary>
    [JsonObject]
    class ZohoPBSettings
    {
        /// <summary>
        /// Written into new settings and filled in for stored JSON that lacks a version.
        /// </summary>
        public const int CurrentVersion = 1;

        /// <summary>
        /// Loads stored preferences from <paramref name="storage"/> and returns new <see cref="ZohoPBSettings"/>.
        /// </summary>
        /// <param name="storage">The storage to load from</param>
        /// <returns>
        /// If <paramref name="storage"/> contains previously saved settings, returns <see cref="ZohoPBSettings"/> loaded from those settings. 
        /// Returns empty <see cref="ZohoPBSettings"/> otherwise.
        /// </returns>
        internal static async Task<ZohoPBSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Settings are kept under a single key, "config.json", holding the whole object as
            // JSON.
            if (storage != null && await storage.HasKey("config.json").ConfigureAwait(continueOnCapturedContext: false))
            {
                JObject json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(continueOnCapturedContext: false));
                ZohoPBSettings result = json.ToObject<ZohoPBSettings>();
                // Only loaded settings remember their storage, so Save works only on instances
                // that came from storage.
                result.Storage = storage;
                return result;
            }

            // Returned settings have no Storage, so Save on them throws.
            return new ZohoPBSettings();
        }

        string _location = null;

        /// <summary>
        /// User preferences version number
        /// <para>
        /// Could be used to determine user settings need to be upgraded after code update.
        /// </para>
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Location of Zoho servers
        /// <para>
        /// Default value is us, if not set.
        /// </para>        
        /// </summary>
        [JsonProperty]
        internal string Location
        {
            get
            {
                // Both null and empty read as "us", so the region is never empty.
                if (!string.IsNullOrEmpty(_location)) return _location;
                return "us";
            }
            // Assigning null keeps the previous value; an empty string is stored but still reads
            // as "us".
            set { _location = value ?? _location; }
        }

        /// <summary>
        /// Zoho Client ID
        /// </summary>
        [JsonProperty]
        internal string ClientId { get; set; } = null;

        /// <summary>
        /// Zoho Client Secret
        /// </summary>
        [JsonProperty]
        internal string ClientSecret { get; set; } = null;

        /// <summary>
        /// Zoho OAuth tokens
        /// </summary>
        [JsonProperty]
        internal string Tokens { get; set; } = null;

        /// <summary>
        /// Storage to save preferences to
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal ZohoPBSettings()
        {
        }

        /// <summary>
        /// The JSON argument is not read; this gives the same defaults as the parameterless
        /// constructor.
        /// </summary>
        internal ZohoPBSettings(JObject json)
        {
        }

        /// <summary>
        /// Saves this instance to storage it was created from.
        /// </summary>
        internal Task Save() => SaveTo(Storage);

        /// <summary>
        /// Saves this instance to specified storage
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            // Internal members marked JsonProperty are serialized, while Storage has no attribute
            // and is left out.
            JsonSerializer serializer = JsonSerializer.CreateDefault();
            string json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }
    }
}
