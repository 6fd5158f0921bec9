using System;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Exchange
{
    [Serializable]
    public class Configuration
    {
        /// <summary>
        /// Set only by LoadAsync; Newtonsoft skips this private field, so other instances have none
        /// and Save throws ArgumentNullException through SaveTo.
        /// </summary>
        IKeyValueStorage _storage;

        public bool UseOAuthAuthentication { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string EwsUrl { get; set; }

        public const string ConfigurationKey = "Configuration";
        /// <summary>
        /// Serializes the two token cache callbacks so Token is not replaced while being read into
        /// a cache.
        /// </summary>
        readonly object _tokenLock = new object();

        /// <summary>
        /// Serialized MSAL token cache, written into the JSON with the other public properties.
        /// </summary>
        public byte[] Token { get; set; }

        internal static async Task<Configuration> LoadAsync(IKeyValueStorage storage)
        {
            var data = await storage.GetString(ConfigurationKey).ConfigureAwait(false);
            if (string.IsNullOrEmpty(data))
            {
                throw new InvalidOperationException("Addin has not been configured");
            }

            var result = JsonConvert.DeserializeObject<Configuration>(data);
            // Kept so Save and SerializeCache write back to the store the data came from.
            result._storage = storage;
            return result;
        }

        internal Task Save()
        {
            return SaveTo(_storage);
        }

        internal async Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            // Replaces the whole stored entry, so every public property, including Token, is
            // persisted together.
            await storage.SetString(ConfigurationKey, JsonConvert.SerializeObject(this)).ConfigureAwait(false);
        }

        internal void SerializeCache(TokenCacheNotificationArgs args)
        {
            // Nothing is persisted when MSAL reports the cache unchanged.
            if (args.HasStateChanged)
            {
                lock (_tokenLock)
                {
                    // reflect changes in the persistent store
                    Token = args.TokenCache.SerializeMsalV3();
                    // Instances not loaded from storage keep tokens in memory only.
                    if (_storage != null)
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
                // Passing false merges stored tokens into the cache rather than clearing it first.
                args.TokenCache.DeserializeMsalV3(Token, false);
            }
        }
    }
}
