/*
 * Holds the add-in's persisted settings, including OAuth client credentials, tokens and cache
 * timestamps, stored as indented JSON under one key in key-value storage. LoadAsync binds each
 * instance to a storage so that a later Save writes back to the same place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Canopy
{
    internal class CanopySettings
    {
        internal const int CurrentVersion = 1;

        /// <summary>
        /// Sent as the limit on each client search.
        /// </summary>
        internal const int ApiPageSize = 100;

        public const string OAuthEndpoint = "https://app.canopytax.com/#/oauth";
        public const string TokenEndpoint = "https://api.canopytax.com/public/v2/token";
        public const string PublicApiBase = "https://api.canopytax.com/public/v2/";
        public const string UndocumentedApiBase = "https://app.canopytax.com/api/";

        internal static async Task<CanopySettings> LoadAsync(IKeyValueStorage storage)
        {
            // With no saved config a fresh instance is returned on the same storage, so Save()
            // can write it there.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // Storage is internal, so the default serializer neither writes nor reads it, and
                // it has to be attached again after deserializing.
                var precomputedSettings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<CanopySettings>();

                precomputedSettings.Storage = storage;

                return precomputedSettings;
            }

            return new CanopySettings { Storage = storage };
        }

        /// <summary>
        /// Populate fills Version with its default of 0 when the key is missing, since no other
        /// default is declared.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string OAuthTokens { get; set; }

        public DateTime LastCacheUtc { get; set; }

        public DateTime LastCacheResetUtc { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            // An instance not made by LoadAsync has no Storage, so this throws
            // ArgumentNullException from SaveTo.
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();

            // Serialize this object:
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
