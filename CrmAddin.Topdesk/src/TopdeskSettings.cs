/*
 * Holds the add-in's connection settings and cache bookkeeping and persists them as one indented
 * JSON document under the key "config.json". LoadAsync deserializes that document, or starts from
 * defaults, and remembers the storage it came from so Save can later write back to the same place.
 * SaveTo writes to whatever storage it is given. The cursor reads and updates the cache times and
 * calls Save after caching.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Topdesk
{
    internal class TopdeskSettings
    {
        internal const int CurrentVersion = 1;
        /// <summary>
        /// The cursor uses this as the page size whenever the caller asks for a negative maximum.
        /// </summary>
        public const int CursorPageSize = 100;
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;
        /// <summary>
        /// A trailing slash is trimmed first, so Url "h" and "h/" both give "h/tas/api/".
        /// </summary>
        public string ApiBaseUrl => $"{Url.TrimEnd('/')}/tas/api/";
        public string PopBaseUrl => $"{Url.TrimEnd('/')}/tas/secure/";
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string CurrentUserBranch { get; set; }

        public string CurrentUserId { get; set; }

        public string[] EnabledRecordTypeNames { get; set; } = TopdeskAddin.SupportedRecordTypeNames;

        internal static async Task<TopdeskSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                string json = await storage.GetString("config.json").ConfigureAwait(false);
                var jObj = JObject.Parse(json);
                TopdeskSettings settings = jObj.ToObject<TopdeskSettings>();
                // Storage is not part of the JSON, so it is attached after deserializing.
                settings.Storage = storage;
                return settings;
            }

            return new TopdeskSettings { Storage = storage };
        }

        internal IKeyValueStorage Storage { get; private set; }

        #region Last cache of record types by ID

        /// <summary>
        /// Dictionary of last successful cache time to ID of record type.
        /// </summary>
        public Dictionary<string, DateTime> LastCacheUtc { get; set; } = new Dictionary<string, DateTime>();

        /// <summary>
        /// Time of last cache reset. If too long ago, cache will be reset and re-read.
        /// </summary>
        public DateTime LastCacheResetUtc { get; set; } = DateTime.UtcNow;

        #endregion

        /// <summary>
        /// Throws ArgumentNullException when the settings were built without storage, as with the
        /// defaults that TopdeskConfig creates for a null storage.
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
            var serializer = JsonSerializer.CreateDefault();
            var jObj = JObject.FromObject(this, serializer);
            string json = jObj.ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }
    }
}
