using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Torvevo
{
    /// <summary>
    /// Configuration settings for this CrmAddin.
    /// </summary>
    internal class TorvevoSettings
    {
        /// <summary>
        /// Version number of current settings release.
        /// </summary>
        public const int CurrentVersion = 1;

        /// <summary>
        /// Loads settings from the given key-value <paramref name="storage"/>.
        /// </summary>
        internal static async Task<TorvevoSettings> LoadAsync(IKeyValueStorage storage)
        {
            // The JSON lives under the single key config.json, the same key SaveTo writes.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var obj = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = obj.ToObject<TorvevoSettings>();
                // Storage is internal, so the serializer skips it; it has to be set after
                // deserializing.
                settings.Storage = storage;
                return settings;
            }

            // Storage stays null here, so Save on these defaults throws ArgumentNullException; use
            // SaveTo instead.
            return new TorvevoSettings();
        }

        public string Url { get; set; }
        public string AccessKey { get; set; }
        public string LeadGroupId { get; set; }

        /// <summary>
        /// The storage used to load this configuration from.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Saves current settings to <see cref="Storage"/>.
        /// </summary>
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

            // Only public properties are written, Version included; Storage is not.
            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString(
                "config.json",
                JObject.FromObject(this, serializer).ToString(Formatting.Indented)
            );
        }

        /// <summary>
        /// Version number of this configuration.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;
    }
}
