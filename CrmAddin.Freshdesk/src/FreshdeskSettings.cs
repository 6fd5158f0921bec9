/*
 * Holds the add-in's persisted settings as JSON under the config.json key of an IKeyValueStorage.
 * LoadAsync deserializes the stored JSON, or creates defaults when the key is absent, and
 * remembers the storage so that Save can write back to it later. SaveTo serializes every public
 * property to any given storage.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Freshdesk.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Freshdesk
{
    internal class FreshdeskSettings
    {
        public const Int32 CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Int32 Version { get; set; } = CurrentVersion;

        public String Domain { get; set; }
        public String ApiKey { get; set; }
        public DateTime LastCacheUtc { get; set; }
        public Boolean GetCompanyNames { get; set; }
        public Boolean GetExtraData { get; set; }
        public Boolean CreatePhoneActivityActionIsCreateTicket { get; set; }
        public Int32 ContactType { get; set; }

        /// <summary>
        /// ContactType is the stored combo index; FromInt turns it into the state value used when
        /// listing and fetching contacts.
        /// </summary>
        internal String ContactState => CrmAddin.Freshdesk.Api.ContactState.FromInt(ContactType);
        /// <summary>
        /// Set by LoadAsync, for loaded settings and defaults alike.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<FreshdeskSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var settings = JObject.Parse(json).ToObject<FreshdeskSettings>();
                settings.Storage = storage;
                return settings;
            }

            // With no stored config, defaults are returned on the same storage.
            return new FreshdeskSettings { Storage = storage };
        }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Settings that have no Storage, such as ones built with the constructor, throw here
            // through Save instead of saving nowhere.
            if (storage == null) throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString());
        }
    }
}
