/*
 * Holds the Business Central add-in's persisted settings, which live as one JSON entry in
 * key-value storage. LoadAsync reads that entry and attaches the storage, so a later Save writes
 * back to the same place, while SaveTo writes every serialized member as indented JSON. BaseApiUrl
 * builds the REST root either from the cloud tenant and environment or from the on-premises API
 * URL, depending on OnPremiseAuth. SerializeCache and DeserializeCache connect an MSAL token cache
 * to MSALOAuthTokens under a shared lock, and a changed cache is saved at once when storage is
 * set.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.BusinessCentral
{
    internal class BusinessCentralSettings
    {
        internal const int CurrentVersion = 1;
        /// <summary>
        /// Record pages are requested at this size, and the cursor treats any page with fewer than
        /// 200 records as the last one.
        /// </summary>
        internal const int ApiPageSize = 200;

        //OAUTH 2.0 Authorisation Urls
        internal string AuthorisationUrl;

        internal string TokenUrl;

        internal string BusinessCentralAppId =>
            Branding.Current.TryGetStringOrDefault("CrmBusinessCentralAppIdString", "00000000-0000-0000-0000-000000000000");

        internal string BusinessCentralAppSecret =>
            Branding.Current.TryGetStringOrDefault("CrmBusinessCentralAppSecretString", "YOUR_APP_SECRET");

        internal string BusinessCentralMSALAppId =>
            Branding.Current.TryGetStringOrDefault("CrmBusinessCentralAppIdString", "");

        internal string BaseApiUrl
        {
            get { if (!OnPremiseAuth) return $"{BaseCloudApiUrl}/v2.0/{TenantGuid}/{EnvironmentName}/api/v2.0/"; else { return $"{OnPremiseBaseApiUrl}/api/v2.0/"; } }
        }

        internal static async Task<BusinessCentralSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = json.ToObject<BusinessCentralSettings>();
                // Storage is not serialized, so it is set again after loading so Save can write
                // back.
                settings.Storage = storage;
                return settings;
            }
            else
            {
                // With no file, new settings are given the storage as well, so Save can write
                // there.
                return new BusinessCentralSettings { Storage = storage };
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        /// <summary>
        /// Null means the list was never configured, and the config page then enables every
        /// supported record type; an empty array enables none.
        /// </summary>
        public string[] EnabledRecordTypeNames { get; set; }

        public bool OnPremiseAuth { get; set; }

        public string OAuthTokens { get; set; }

        public string OnlinePopUrl { get; set; }


        public string Username { get; set; }

        public string AccessKey { get; set; }

        public string OnPremiseBaseUrl { get; set; }

        public string OnPremiseBaseApiUrl { get; set; }


        public string CompanyName { get; set; }

        public string EnvironmentName { get; set; }

        public string CompanyId { get; set; }

        public string TenantGuid { get; set; }


        /// <summary>
        /// Since-date for incremental fetches; the cursor moves it to the time a full, uncancelled
        /// fetch began, and MinValue or default makes the next fetch read everything.
        /// </summary>
        public DateTime LastCacheUtc { get; set; }

        /// <summary>
        /// When this is more than fourteen days old, the cursor queues a cache reset before any
        /// records.
        /// </summary>
        public DateTime LastCacheResetUtc { get; set; }

        internal const string BaseCloudAppUrl = "https://businesscentral.dynamics.com";
        internal const string BaseCloudApiUrl = "https://api.businesscentral.dynamics.com";

        /// <summary>
        /// A public field, so Json.NET stores it too; it decides whether the config page and
        /// clients use MSAL or the plain OAuth client.
        /// </summary>
        public bool MSALAuth;


        /// <summary>
        /// Serialized MSAL v3 cache bytes, which Json.NET writes as a base64 string.
        /// </summary>
        public byte[] MSALOAuthTokens { get; set; }

        private readonly object _tokenLock;

        internal void SerializeCache(TokenCacheNotificationArgs args)
        {
            // The cache is written out only when MSAL reports a change, and saved immediately when
            // storage is known.
            if (args.HasStateChanged)
            {
                lock (_tokenLock)
                {
                    MSALOAuthTokens = args.TokenCache.SerializeMsalV3();

                    if (Storage != null)
                    {
                        Save();
                    }
                }

            }
        }

        internal void DeserializeCache(TokenCacheNotificationArgs args)
        {
            lock (_tokenLock)
            {
                args.TokenCache.DeserializeMsalV3(MSALOAuthTokens);
            }

        }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            // Save settings file
            var serializer = JsonSerializer.CreateDefault();
            // Everything is stored as indented JSON under the single key that LoadAsync reads.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
