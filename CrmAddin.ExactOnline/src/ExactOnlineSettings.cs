/*
 * Holds the add-in's settings as JSON under the "config.json" key of a key-value storage.
 * LoadAsync parses the stored JSON and attaches the storage. For version 1 files it reads two
 * legacy flags from the raw JSON and migrates them to the enabled entity list, then saves. The
 * cursor reads and advances the sync timestamps and dates kept here. Save writes through the
 * storage set by LoadAsync; an instance made when the key is missing has no storage, and its Save
 * throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ExactOnline
{
    class ExactOnlineSettings
    {
        public const int CurrentVersion = 2;

        internal static async Task<ExactOnlineSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var jsonObject = JObject.Parse(json);
                // ToObject binds only public members, so the private legacy flags must be read
                // from the raw JSON below.
                var settings = jsonObject.ToObject<ExactOnlineSettings>();
                settings.Storage = storage;
                if (1 == settings.Version)
                {
                    // A missing or null value counts as false.
                    settings._contactsEnabled = ((bool?) jsonObject["ContactsEnabled"]) ?? false;
                    settings._accountsEnabled = ((bool?) jsonObject["AccountsEnabled"]) ?? false;
                }
                if (settings.Version < 2)
                {
                    await settings.UpgradeAsync().ConfigureAwait(false);
                }
                return settings;
            }
            return new ExactOnlineSettings();
        }

        public string Server { get; set; }
        public string ClientId { get; set; }
        public string Tokens { get; set; }
        public string ClientSecret { get; set; }

        /// <summary>
        /// A file lacking Version deserializes as version 1 through this default, so it is
        /// migrated; new objects start at CurrentVersion.
        /// </summary>
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Used only during migration from version 1; as private fields they are neither loaded nor
        /// saved by the serializer.
        /// </summary>
        bool _accountsEnabled = false;
        bool _contactsEnabled = false;

        /// <summary>
        /// Sync positions that the cursor advances page by page; the cursor sets them back to 0 to
        /// force a full resync.
        /// </summary>
        public long ContactsTimestamp { get; set; }
        public long AccountsTimestamp { get; set; }
        public long DeletedTimestamp { get; set; }

        public DateTime LastSyncDeletedUtc { get; set; }
        public DateTime LastDivisionMoveDate { get; set; }
        public int DivisionCode { get; set; }

        internal static IEnumerable<string> AllEntityTypeNames = new[] { "Suspects", "Prospects", "Customers", "Suppliers", "Contacts" };
        /// <summary>
        /// By default every entity type is enabled, sharing the static array.
        /// </summary>
        public IEnumerable<string> EnabledEntityTypeNames { get; set; } = AllEntityTypeNames;

        private async Task UpgradeAsync()
        {
            if (1 == Version)
            {
                var list = new List<string>();
                if (_accountsEnabled)
                {
                    // Example: accounts only gives Suspects, Prospects, Customers and Suppliers;
                    // with contacts as well, "Contacts" is added; with neither flag the list is
                    // empty.
                    list.AddRange(AllEntityTypeNames.Where(name => !"Contacts".Equals(name, StringComparison.OrdinalIgnoreCase)));
                }
                if (_contactsEnabled)
                {
                    list.Add("Contacts");
                }
                EnabledEntityTypeNames = list;
                // With the earliest possible date stored, any later division move date from the
                // client triggers the cursor's reset.
                LastDivisionMoveDate = DateTime.MinValue;
            }
            // Any version below 2 ends here, so it is raised and saved even when no version 1 step
            // ran.
            Version = CurrentVersion;
            await Save().ConfigureAwait(false);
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
            var serializer = JsonSerializer.CreateDefault();
            // Only public members are serialized, so the internal Storage and the legacy flags
            // stay out of the file while Version is written out.
            var json = JObject.FromObject(this, serializer).ToString();
            return storage.SetString("config.json", json);
        }
    }
}
