using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Goldmine
{
    /// <summary>
    /// Settings are stored as indented JSON under one key; Storage is not serialized and is set
    /// only when loaded from storage.
    /// </summary>
    internal class GoldmineSettings
    {
        private const string SETTINGS_KEY = "config.json";

        public static readonly int CurrentVersion = 1;

        /// <summary>
        /// Version of the stored settings. Old users and projects might have settings or data from an old version of the addin.
        /// If an upgrade needs to be done it will occur.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        #region Config

        public string User { get; set; }

        public string Password { get; set; }

        #endregion
        
        [JsonIgnore] internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<GoldmineSettings> LoadAsync(IKeyValueStorage storage)
        {
            // A missing key gives defaults with no Storage attached, so Save() on them throws
            // ArgumentNullException; SaveTo with an explicit store still works.
            if (await storage.HasKey(SETTINGS_KEY).ConfigureAwait(false))
            {
                var storeJson = await storage.GetString(SETTINGS_KEY).ConfigureAwait(false);
                var settings = JObject.Parse(storeJson).ToObject<GoldmineSettings>();
                settings.Storage = storage;

                return settings;
            }

            // return defaults;
            return new GoldmineSettings();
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
            return storage.SetString(SETTINGS_KEY, JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
