/*
 * Holds the add-in's connection and form settings, persisted as indented JSON under the key
 * "config.json" in a key-value storage. LoadAsync reads that key when it exists and attaches the
 * storage, so Save writes back to the same place. Without a stored file it returns defaults bound
 * to that storage. GetDCSpecificApiUrl builds the API base URL from an API domain host or a data
 * center code.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoCreator
{
    internal class ZohoCreatorSettings
    {
        internal const int CurrentVersion = 1;
        /// <summary>
        /// Largest page size a records request uses; searches pick 1000 once more than 500 records
        /// are needed.
        /// </summary>
        internal const int MaxPageSize = 1000;

        internal static async Task<ZohoCreatorSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Settings created without a stored file keep the given storage, so Save on them
            // can persist them.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<ZohoCreatorSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new ZohoCreatorSettings { Storage = storage };
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int Version { get; set; } = CurrentVersion;

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string OAuthTokens { get; set; }
        public string AppLinkName { get; set; }
        public string FormLinkName { get; set; }
        public string ReportLinkName { get; set; }
        public string BaseUrl { get; set; }
        public bool PopToRecordSummary { get; set; }
        public string AccountOwnerName { get; set; }
        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Storage is set only by LoadAsync, so settings built any other way have a null Storage,
        /// and Save then throws ArgumentNullException through SaveTo.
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

            // All public properties are written, including ClientSecret and OAuthTokens. The
            // internal Storage property is not serialized.
            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }

        internal static string GetDCSpecificApiUrl(string apiDomainHost, string dataCenterLocation)
        {
            var tld = ".com";
            if (apiDomainHost?.StartsWith("www.zohoapis.", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                tld = apiDomainHost.Substring(12);
            }
            else
            {
                switch (dataCenterLocation?.ToUpperInvariant())
                {
                    case "EU":
                    case "IN":
                    case "JP":
                    case "SA":
                    case "UK":
                        tld = "." + dataCenterLocation.ToLowerInvariant();
                        break;
                    
                    case "CA":
                        tld = "cloud.ca";
                        break;
                    
                    case "CN":
                    case "AU":
                        tld = ".com." + dataCenterLocation.ToLowerInvariant();
                        break;

                    case "US":
                        tld = ".com";
                        break;
                }
            }

            return "https://creator.zoho" + tld + "/api/v2.1/";
        }
    }
}
