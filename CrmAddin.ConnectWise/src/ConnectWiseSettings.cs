/*
 * Holds the ConnectWise connection and activity settings and stores them as indented JSON under
 * the "config.json" key of a key-value store. LoadAsync deserializes the stored object and derives
 * PopUrl from Url, cutting it back to the versioned path or appending a default one. SaveTo
 * serializes the public properties back. Save uses the storage recorded by LoadAsync, so on any
 * other instance it throws ArgumentNullException.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ConnectWise
{
    /// <summary>
    /// Settings store as JSON.
    /// </summary>
    internal class ConnectWiseSettings
    {
        public const string ClientId = @"<client-id>";
        public const string AppId = @"<app-id>";

        private IKeyValueStorage _storage;

        internal static async Task<ConnectWiseSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(@"config.json").ConfigureAwait(false))
            {
                // ToObject fills public properties by name; _storage is private, so it is set
                // separately afterwards.
                var settings = JObject.Parse(await storage.GetString(@"config.json").ConfigureAwait(false)).ToObject<ConnectWiseSettings>();
                settings._storage = storage;
                // PopUrl is always recomputed from Url on load, so any stored PopUrl value is
                // replaced.
                settings.PopUrl = settings.Url;
                if (!string.IsNullOrEmpty(settings.PopUrl))
                {
                    if (!settings.PopUrl.EndsWith(@"/", StringComparison.InvariantCulture))
                    {
                        settings.PopUrl += @"/";
                    }

                    var match = Regex.Match(settings.PopUrl,
                        "^.*/v[0-9_]{1,}(release){0,1}/",
                        RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    if (!match.Success)
                    {
                        settings.PopUrl += @"v4_6_release/";
                    }
                    else
                    {
                        settings.PopUrl = match.ToString();
                    }
                }
                return settings;
            }
            return new ConnectWiseSettings();
        }

        internal Task Save()
        {
            return SaveTo(_storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {

            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            JsonSerializer serializer = JsonSerializer.CreateDefault();
            return storage.SetString(@"config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }

        /// <summary>
        /// Static members are not serialized; Version carries this value into the stored JSON.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        [JsonProperty]
        public string CompanyId { get; set; }
        [JsonProperty]
        public string PrivateKey { get; set; }
        [JsonProperty]
        public string PublicKey { get; set; }
        [JsonProperty]
        public string Url { get; set; }
        [JsonProperty]
        public string PopUrl { get; set; }

        [JsonProperty]
        public int ActivityUserId { get; set; }
        [JsonProperty]
        public int ActivityStatusId { get; set; }
        [JsonProperty]
        public int ActivityTypeId { get; set; }

        /// <summary>
        /// This property has no attribute but is still serialized, because Json.NET writes public
        /// properties by default. It starts as every supported type.
        /// </summary>
        public string[] EnabledEntityTypeNames { get; set; } = ConnectWiseAddin.SupportedEntityTypes;

        /// <summary>
        /// These static paths are not written to the JSON; each one is relative to the base URL.
        /// </summary>
        public static string CompanyUrlPath = @"v4_6_release/apis/3.0/company";
        public static string SalesUrlPath = @"v4_6_release/apis/3.0/sales";
        public static string ProjectUrlPath = @"v4_6_release/apis/3.0/project";
        public static string SystemUrlPath = @"v4_6_release/apis/3.0/system";
        public static string ServiceUrlPath = @"v4_6_release/apis/3.0/service";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int Version
        {
            get;
            set;
        } = CurrentVersion;

        internal ConnectWiseSettings(JObject json)
        {
        }

        /// <summary>
        /// Convert this setting to a JObject.
        /// </summary>
        /// <returns></returns>
        internal JObject ToJObject()
        {
            var o = new { };
            return JObject.FromObject(o);
        }

        /// <summary>
        /// Create an new settings container.
        /// </summary>
        internal ConnectWiseSettings() { }

    }
}
