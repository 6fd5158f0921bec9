/*
 * Holds the Zendesk add-in's settings and persists them as one JSON document under the
 * "config.json" key of a key-value store. LoadAsync deserializes the stored document, or starts
 * from defaults, and keeps the storage so that Save can write back to it. SaveTo serializes every
 * public property using Json.NET's default settings.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXRIRIX.Common.Storage;

namespace CrmAddin.Zendesk
{
    internal class ZendeskSettings
    {
        /// <summary>
        /// Newly constructed settings start at this version.
        /// </summary>
        public const int CurrentVersion = 2;

        /// <summary>
        /// This field is private and therefore not serialized. It is set only by LoadAsync, so
        /// calling Save on an instance created with new throws ArgumentNullException.
        /// </summary>
        private IKeyValueStorage _storage;

        internal static async Task<ZendeskSettings> LoadAsync(IKeyValueStorage storage)
        {
            ZendeskSettings settings;

            // With no stored document, the defaults are returned with the storage attached, so
            // Save on that instance writes a new document.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false))
                    .ToObject<ZendeskSettings>();

                settings._storage = storage;
            }
            else
            {
                settings = new ZendeskSettings();
                settings._storage = storage;
            }

            return settings;
        }

        /// <summary>
        /// With Populate and no DefaultValue attribute, a stored document that lacks Version
        /// deserializes as 0 rather than CurrentVersion. Older documents therefore stay
        /// distinguishable from current ones.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string Subdomain { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool SlowSearch { get; set; }

        public bool PartnerPop { get; set; }

        public bool PublicTicketComment { get; set; }

        public string TicketStatusCategory { get; set; }

        /// <summary>
        /// A null value means no custom status ID is set.
        /// </summary>
        public ulong? TicketCustomStatusId { get; set; }

        public DateTimeOffset LastCacheEndTime { get; set; }

        internal Task Save() { return SaveTo(_storage); }
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            JsonSerializer serializer = JsonSerializer.CreateDefault();
            // Every public property is written to the document, and the storage reference is not
            // included.
            string json = JObject.FromObject(this, serializer).ToString();
            return storage.SetString("config.json", json);
        }
    }
}
