/*
 * Holds the add-in's Vtiger connection and module settings and stores them as indented JSON under
 * "config.json" in an IKeyValueStorage. LoadAsync either deserializes the stored document or
 * returns defaults, and in both cases keeps the storage so that a later Save writes back to the
 * same place.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Vtiger
{
    internal class VtigerSettings
    {
        internal const int CurrentVersion = 1;

        /// <summary>
        /// With Populate, a stored document that lacks "Version" deserializes to int's default of 0
        /// rather than CurrentVersion, so older files can be told apart from those written at
        /// version 1.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string Url { get; set; }
        public string Username { get; set; }
        public string AccessKey { get; set; }
        public string[] EnabledModuleNames { get; set; } = VtigerAddin.SupportedModules.Select(m => m.Name).ToArray();
        public ConfiguredModule[] EnabledModules { get; set; }
        public bool UseQueryForCaching { get; set; } = true;
        public DateTime LastCacheReset { get; set; } = DateTime.MinValue;

        /// <summary>
        /// This field is private, so it is not serialized. Only LoadAsync sets it, so calling Save
        /// on an instance made with new throws ArgumentNullException through SaveTo.
        /// </summary>
        IKeyValueStorage _storage;

        internal static async Task<VtigerSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var doc = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = doc.ToObject<VtigerSettings>();
                settings._storage = storage;
                return settings;
            }
            return new VtigerSettings() { _storage = storage };
        }

        internal Task Save() =>
            SaveTo(_storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null) { throw new ArgumentNullException(nameof(storage)); }

            var serializer = JsonSerializer.CreateDefault();
            var content = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", content);
        }
    }
}
