/*
 * Holds the add-in's saved configuration (chosen folders and calendars, client id, a delta link
 * per record type and the serialized MSAL token cache) as one JSON document under the key
 * "config.json". LoadAsync returns the stored values or defaults and keeps the storage so Save can
 * write back later. SerializeCache and DeserializeCache act as token cache callbacks that keep
 * Token in step and save after every cache change.
 */
using CrmAddin.GraphContacts.Api;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Storage;

namespace CrmAddin.GraphContacts
{
    internal class GraphContactsSettings
    {
        internal const string BaseUrl = "https://graph.microsoft.com/v1.0/";
        internal const int CurrentVersion = 1;
        internal const int DefaultCursorOpsPerPage = 20;
        internal const int DefaultRelatedDataPageSize = 100;
        private const string ClientIdBrandingSetting = "CrmExchangeOAuthClientIdString";
        private const string DefaultClientId = "00000000-0000-0000-0000-000000000000";
        private readonly object _tokenLock = new object();

        internal static async Task<GraphContactsSettings> LoadAsync(IKeyValueStorage storage)
        {
            // Without a stored document, a settings object with default values is returned, still
            // tied to the storage.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var jobj = JObject.Parse(json);
                var config = jobj.ToObject<GraphContactsSettings>();
                config.Storage = storage;
                return config;
            }
            return new GraphContactsSettings() { Storage = storage };
        }

        /// <summary>
        /// A JSON document without Version gets the int default, 0, when deserialized.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }
        public Folder[] Folders { get; set; }
        public Calendar[] RelatedCalendars { get; set; }
        public Folder[] RelatedMailFolders { get; set; }
        public string ClientId { get; set; }
        /// <summary>
        /// Keyed by record type id; each value is the delta link that the cursor resumes from.
        /// </summary>
        public Dictionary<string, string> DeltaCursors { get; set; } = new Dictionary<string, string>();
        public byte[] Token { get; set; }

        /// <summary>
        /// Runs only when the cache changed. The lock keeps serialization and deserialization from
        /// overlapping, and the Task from Save is not awaited, so the write finishes after this
        /// returns.
        /// </summary>
        internal void SerializeCache(TokenCacheNotificationArgs args)
        {
            if (args.HasStateChanged)
            {
                lock (_tokenLock)
                {
                    Token = args.TokenCache.SerializeMsalV3();
                    // Settings created without storage, as in LoadConfig's null path, only keep
                    // the token in memory.
                    if (Storage != null)
                    {
                        this.Save();
                    }
                }
            }
        }

        internal void DeserializeCache(TokenCacheNotificationArgs args)
        {
            lock (_tokenLock)
            {
                args.TokenCache.DeserializeMsalV3(Token, false);
            }
        }

        /// <summary>
        /// Set only by LoadAsync, so settings created with new have none.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return this.SaveTo(Storage);
        }

        /// <summary>
        /// Throws for null storage; otherwise writes every public property, including Token, as
        /// indented JSON.
        /// </summary>
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }
            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
