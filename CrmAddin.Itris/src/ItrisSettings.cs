/*
 * Holds the addin's connection settings and sync timestamps, and stores them as indented JSON
 * under the key "config.json" in a key-value storage. LoadAsync reads that key, or makes fresh
 * defaults when it is absent, and in both cases keeps the storage so a later Save writes back to
 * it.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Itris
{
    internal class ItrisSettings
    {
        internal const int CurrentVersion   = 1;
        /// <summary>
        /// ItrisCursor treats any page shorter than this as the last page.
        /// </summary>
        internal const int ApiPageSize      = 100;

        /// <summary>
        /// The base address is built from Subdomain each time, so it changes as soon as Subdomain
        /// does.
        /// </summary>
        public string APIBase => $"https://{Subdomain}.itris.co.uk/api/v2/";

        /// <summary>
        /// ItrisCursor uses this as the starting time for a full resync.
        /// </summary>
        public DateTime MinApiDateTime;

        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        /// <summary>
        /// With no stored config, the new instance keeps the storage too, so Save can write it
        /// there.
        /// </summary>
        internal static async Task<ItrisSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                // JSON properties missing from the stored text keep the defaults set by the
                // property initializers.
                var settings = JObject.Parse(json).ToObject<ItrisSettings>();
                settings.Storage = storage;
                return settings;
            }
            else
            {
                return new ItrisSettings { Storage = storage };
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Stored records without this key get this one-element list.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; } = new[] {"Loanee" };

        public string Username { get; set; }
        public string Password { get; set; }
        public string Subdomain { get; set; }
        public string InboundCallCategory { get; set; }
        public string OutboundCallCategory { get; set; }
        public string NewPhoneTypeId { get; set; }
        public string NewEmailTypeId { get; set; }

        public DateTime LastCacheUtc { get; set; } = new DateTime();
        public DateTime LastCacheResetUtc { get; set; } = new DateTime();
        public bool GetPictures { get; set; }

        /// <summary>
        /// Internal, so the default serializer leaves it out of config.json, and it is set again on
        /// every load.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // A settings object built directly, rather than through LoadAsync, has no Storage, so
            // Save ends here.
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var defaultSerializer = JsonSerializer.CreateDefault();
            var jobj = JObject.FromObject(this, defaultSerializer);
            return storage.SetString("config.json", jobj.ToString(Formatting.Indented));
        }
    }
}
