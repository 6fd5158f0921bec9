/*
 * Holds the add-in's settings and persists them as indented JSON under the key config.json in a
 * key-value store. LoadAsync reads that entry, or starts from defaults, and attaches the store
 * afterwards. From then on, a changed LoginHint or a changed MSAL token cache writes the file
 * immediately. SerializeCache and DeserializeCache are the token cache callbacks and share one
 * lock.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using static IXRIRIX.Common.CrmAddin.FieldMap;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SharePointLists
{
    internal class SharePointListsSettings
    {
        internal static readonly string[] Scopes = { "sites.read.all" };
        internal static async Task<SharePointListsSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var s = JObject.Parse(json).ToObject<SharePointListsSettings>();
                // Storage is set only after deserializing, so the LoginHint setter that runs
                // during ToObject does not try to save.
                s.Storage = storage;
                return s;
            }

            return new SharePointListsSettings { Storage = storage };
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        internal const int CurrentVersion = 1;

        internal const string ClientIdBrandingSetting = @"CrmMicrosoftListsOAuthClientIdString";
        internal const string DefaultClientId = @"00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Read from the branding setting, falling back to DefaultClientId.
        /// </summary>
        public string ClientId { get; set; } = IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault(ClientIdBrandingSetting, DefaultClientId);

        private string _loginHint;

        public string LoginHint
        {
            get => _loginHint;
            set
            {
                // Saves only on a real change and only once Storage is attached. The returned task
                // is not awaited, so the setter returns before the write completes.
                if (value != _loginHint)
                {
                    _loginHint = value;
                    if (Storage != null)
                    {
                        Save();
                    }
                }
            }
        }

        public string SiteId { get; set; }
        public string ListId { get; set; }
        public Mapping[] Columns { get; set; }
        /// <summary>
        /// Delta link of the last completed read. Null makes the next cursor read the whole list.
        /// </summary>
        public string NextDeltaLink { get; set; }
        public byte[] OAuthTokens { get; set; }

        private readonly object _tokenLock = new object();
        internal void SerializeCache(TokenCacheNotificationArgs args)
        {
            // The write is skipped when MSAL reports no change to the cache.
            if (args.HasStateChanged)
            {
                lock (_tokenLock)
                {
                    OAuthTokens = args.TokenCache.SerializeMsalV3();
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
                args.TokenCache.DeserializeMsalV3(OAuthTokens);
            }
        }

        /// <summary>
        /// Set only inside this class. Save throws ArgumentNullException while it is null.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            // JObject.FromObject writes public members only, so Storage and the private fields
            // stay out of the file.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
