/*
 * Holds the TempWorks connection and search settings, stored as indented JSON under the
 * "config.json" key of a key-value storage. LoadAsync deserializes that key, or returns defaults
 * when the key is absent, and attaches the storage either way. Save can then write the same
 * instance back to where it came from.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.TempWorks
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class TempWorksSettings
    {
        public const string ApiBaseUrl = "https://api.ontempworks.com";
        public const int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Defaults to the same array instance as TempWorksAddin.SupportedRecordTypeNames, not a
        /// copy.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = TempWorksAddin.SupportedRecordTypeNames;
        public string AccountSID;
        public string AuthToken;

        public string Subdomain;

        public SearchMethodEnum SearchMethod;
 

        internal static async Task<TempWorksSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var settings = JObject.Parse(json).ToObject<TempWorksSettings>();
                // Storage is not serialized, so it is set again here; a fresh instance below is
                // given it too.
                settings.Storage = storage;
                return settings;
            }
            else
            {
                return new TempWorksSettings { Storage = storage };
            }
        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        /// <summary>
        /// Uses the default Json.NET serializer, which takes public fields and properties, so the
        /// internal Storage is left out; the returned task is the storage write itself.
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var jsonSerializer = JsonSerializer.CreateDefault();
            var json = JObject.FromObject(this, jsonSerializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }

        /// <summary>
        /// Json.NET writes enums as their numbers by default, so saved settings hold these explicit
        /// values, and renumbering them would change what existing files mean.
        /// </summary>
        public enum SearchMethodEnum
        {
            Advanced = 0,
            Universal = 1,
            AdvancedCustomField = 2
        }
    }
}
