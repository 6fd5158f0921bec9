/*
 * Keeps the add-in's settings as JSON under the config.json key of a key-value store. It also
 * holds per-record-type cache positions and the fixed class names, limits and phone search modes
 * the rest of the add-in uses. LoadAsync binds the settings object to its storage so later Save
 * calls write back there, and SaveTo can rebind it to another store.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Workbooks
{
    /// <summary>
    /// Resume point for one record type: the newest updated_at seen and the ids already emitted at
    /// exactly that time.
    /// </summary>
    [JsonObject]
    class CacheInfo
    {
        public DateTime LastUpdatedAtUtc { get; set; }
        public string[] RecordIds { get; set; } = new string[] { };
    }

    class WorkbooksSettings
    {
        internal const int CurrentVersion = 1;
        /// <summary>
        /// Rows per cache request; a shorter page is taken as the end of the data.
        /// </summary>
        internal const int CachePageLimit = 100;
        internal const string PersonClassName = "Private::Crm::Person";
        internal const string OrgClassName = "Private::Crm::Organisation";
        internal const string SalesLeadPersonClassName = "Private::Crm::PersonLeadParty";
        internal const string CustomClassNamePrefix = "Private::CustomRecordType";
        internal const string OrgsControllerPath = "crm/organisations";
        internal const string SalesLeadsControllerPath = "crm/sales_leads";
        internal const string ActivitiesControllerPath = "activity/activities";
        internal const string TasksControllerPath = "activity/tasks";
        /// <summary>
        /// These values match the options offered by the phone search mode list in the settings
        /// form.
        /// </summary>
        internal const string E164TelSearch = "E.164";
        internal const string TokensTelSearch = "Tokens";
        internal const string FormattedTelSearch = "Formatted";
        internal const string UnformattedTelSearch = "Unformatted";

        /// <summary>
        /// Keys are the class names sent in metadata queries. Values are the names stored in
        /// EnabledRecordTypeNames, and all of them are its default.
        /// </summary>
        internal static readonly Dictionary<string, string> BuiltInClassDisplayNames =
            new Dictionary<string, string>
            {
                [PersonClassName] = "People",
                [OrgClassName] = "Organisations",
                [SalesLeadPersonClassName] = "Sales Lead People"
            };

        internal static readonly string[] IdOnly = new string[] { "id" };

        /// <summary>
        /// A missing config.json gives defaults on the same storage, so Save can write them there.
        /// </summary>
        internal static async Task<WorkbooksSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // Deserialised properties replace the initialiser defaults. Storage is set
                // afterwards because it is not public, so the default serializer neither reads nor
                // writes it.
                var settings = JObject
                    .Parse(await storage.GetString("config.json").ConfigureAwait(false))
                    .ToObject<WorkbooksSettings>();
                settings.Storage = storage;
                return settings;
            }
            else
            {
                return new WorkbooksSettings { Storage = storage };
            }
        }

        public string ApiKey { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        public string[] EnabledRecordTypeNames { get; set; } =
            BuiltInClassDisplayNames.Values.ToArray();
        public Dictionary<string, CacheInfo> CacheInfo { get; set; } =
            new Dictionary<string, CacheInfo>();
        public string PhoneSearchMode { get; set; } = TokensTelSearch;
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Rebinding Storage here makes later Save calls target this store, for example after
            // SaveConfig writes to a store passed in by the host.
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            Storage = storage;
            var ser = JsonSerializer.CreateDefault();

            return storage.SetString(
                "config.json",
                JObject.FromObject(this, ser).ToString(Formatting.Indented));
        }
    }
}
