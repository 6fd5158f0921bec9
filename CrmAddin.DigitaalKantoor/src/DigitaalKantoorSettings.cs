using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.DigitaalKantoor
{
    /// <summary>
    /// Represents user selectable connector specific settings.
    /// Any new added fields in later versions should be marked with the <see cref="JsonPropertyAttribute"/>.DefaultValueHandling == <see cref="DefaultValueHandling.Populate"/>.
    /// This prevents unnecessary overwriting of app config values by other than default values during upgrades.
    /// </summary>
    internal class DigitaalKantoorSettings
    {
        internal const int CurrentVersion = 1;

        private const string ConfigFilename = "config.json";

        /// <summary>
        /// Populate makes a stored file without Version read as 0, which makes the add-in upgrade
        /// it on load.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string Subdomain { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        internal Uri BaseAddress => new Uri($"https://{Subdomain}.digitaalkantoor.net/acceptatie/webservice/external/relaties/telefooncentrale/");

        internal static async Task<DigitaalKantoorSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigFilename).ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString(ConfigFilename)
                    .ConfigureAwait(false))
                    .ToObject<DigitaalKantoorSettings>();
                // Storage is kept only when the file existed. Otherwise it stays null and Save
                // throws ArgumentNullException.
                settings.Storage = storage;
                return settings;
            }

            return new DigitaalKantoorSettings();
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            // Default serializer, so Version is written with the other properties and read back on
            // the next load.
            var s = JsonSerializer.CreateDefault();
            return storage.SetString(ConfigFilename,
                JObject.FromObject(this, s).ToString(Formatting.Indented));
        }
    }
}
