/*
 * Holds the HighLevel add-in's connection state (OAuth tokens, company, location and user ids,
 * cache times) and persists it as indented JSON under the config.json key of an IKeyValueStorage.
 * LoadAsync deserializes that key when it exists, or else builds an empty instance, and in both
 * cases remembers the storage it used. Save writes back to that remembered storage through SaveTo,
 * which can also target any other store. Endpoints and client credentials are static, so they are
 * never written to the document.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using System.Threading.Tasks;

namespace CrmAddin.HighLevel
{
    /// <summary>
    /// Settings saved as a JSON document under the key config.json.
    /// </summary>
    internal class HighLevelSettings
    {
        internal const int CurrentVersion = 1;

        internal const int ApiPageSize = 100;

        internal const string AppBaseUrl   = "https://app.gohighlevel.com/v2";
        internal const string ApiV2BaseUrl = "https://services.leadconnectorhq.com/";
        public const string StandardAuthorizationEndpoint   = "https://marketplace.gohighlevel.com/oauth/chooselocation";
        public const string WhiteLabelAuthorizationEndpoint = "https://marketplace.leadconnectorhq.com/oauth/chooselocation";
        public const string TokenEndpoint                   = "https://services.leadconnectorhq.com/oauth/token";
        
        /// <summary>
        /// Both credentials are read from the current branding on every access, falling back to the
        /// given literals when the branding lacks the key.
        /// </summary>
        public static string ClientId     => Branding.Current.TryGetStringOrDefault("CrmHighLevelClientIdString", "YOUR_CLIENT_ID");
        public static string ClientSecret => Branding.Current.TryGetStringOrDefault("CrmHighLevelSecretString", "YOUR_CLIENT_SECRET");

        /// <summary>
        /// A document with no Version field gets the attribute default instead of zero.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public                   int Version { get; set; }
        public                   string OAuthTokens { get; set; }
        public                   string CompanyId { get; set; }
        public                   string LocationId { get; set; }
        public                   string UserId { get; set; }
        public                   string UserType { get; set; }
        /// <summary>
        /// In a fresh instance, or when the document lacks these fields, both stay
        /// DateTime.MinValue.
        /// </summary>
        public                   DateTime LastCacheUtc { get; set; }
        public                   DateTime LastCacheResetUtc { get; set; }

        /// <summary>
        /// Being internal, Storage is left out of the JSON because Newtonsoft's default contract
        /// serializes only public members.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<HighLevelSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // Malformed JSON makes Parse throw, and nothing here catches it, so the exception
                // reaches the caller.
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));

                // Loaded settings keep their storage so Save can write back to it; new defaults
                // are given it as well.
                var settings = json.ToObject<HighLevelSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new HighLevelSettings { Storage = storage };
        }

        internal Task Save()
        {
            // An instance built with new rather than LoadAsync has no Storage, so Save throws
            // ArgumentNullException through SaveTo.
            return SaveTo(Storage);
        }

        /// <summary>
        /// Everything public is written, including the OAuth tokens and the cache times.
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            var root          = JObject.FromObject(this, serializer);

            // The whole key is overwritten each time, and the store's task is returned without
            // being awaited here.
            return storage.SetString("config.json", root.ToString(Formatting.Indented));
        }
    }
}
