/*
 * Holds the add-in configuration, stored as indented JSON under the key "config.json" in the
 * host's key-value storage. LoadAsync parses that entry, or returns defaults when the key is
 * absent, and in both cases remembers the storage so that Save writes back to the same place. The
 * note category names default to the labels that InitializeNewContactMomentCategories looks up.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RecruitNowCockpit
{
    class RecruitNowCockpitSettings
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;

        internal const Int32 CurrentVersion = 1;

        public String[] EnabledRecordTypeNames { get; set; } = RecruitNowCockpitAddin.SupportedRecordTypeNames;

        public String Url { get; set; }

        public String ApiKey { get; set; }

        public String OwnerName { get; set; }

        public String DepartmentName { get; set; }

        public String CompanyNoteCategoryName { get; set; } = "Telefonisch";
        public String CompanyNoteSubCategoryName { get; set; } = "Overige informatie";

        public String ContactNoteCategoryName { get; set; } = "Telefonisch";
        public String ContactNoteSubCategoryName { get; set; } = "Overige informatie";

        public String CandidateNoteCategoryName { get; set; } = "Telefonisch";
        public String CandidateNoteSubCategoryName { get; set; } = "Overige informatie";

        internal const Int32 PageLimit = 1000;

        /// <summary>
        /// Internal, so the default Json.NET serializer used in SaveTo leaves it out of the saved
        /// JSON.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Ensures a single slash before "rest/api/v2/", and the trailing slash lets relative paths
        /// resolve beneath it.
        /// </summary>
        internal static Uri GetApiUri(String url) => new Uri(url.AddSuffix("/", StringComparison.OrdinalIgnoreCase) + "rest/api/v2/");

        internal static async Task<RecruitNowCockpitSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<RecruitNowCockpitSettings>();
                settings.Storage = storage;
                return settings;
            }

            // Settings returned here keep the storage too, so a later Save writes there.
            return new RecruitNowCockpitSettings { Storage = storage };
        }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Settings created without storage have none to save to, so Save on them ends here.
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            var jobject = JObject.FromObject(this, serializer);
            return storage.SetString("config.json", jobject.ToString(Formatting.Indented));
        }
    }
}
