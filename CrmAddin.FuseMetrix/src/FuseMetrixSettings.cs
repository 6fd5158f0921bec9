/*
 * Holds the add-in's user name, password and subdomain, and reads and writes them as JSON in
 * key-value storage. LoadAsync returns defaults when the key is absent. Otherwise it deserializes
 * the stored document and keeps the storage, so Save can later write back to it. BaseUrl builds
 * the service address from the subdomain.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace CrmAddin.FuseMetrix
{
    /// <summary>
    /// Settings are stored as one indented JSON document under a single key.
    /// </summary>
    internal class FuseMetrixSettings
    {
        internal const int CurrentVersion = 1;

        private const string ConfigFileName = "config.json";

        /// <summary>
        /// Populate makes a stored document with no version field read as CurrentVersion.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        /// <summary>
        /// Being internal, this is skipped by the default Json.NET contract, so it never appears in
        /// the JSON document.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal static async Task<FuseMetrixSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigFileName).ConfigureAwait(false))
            {
                var ss = JObject.Parse(await storage.GetString(ConfigFileName).ConfigureAwait(false)).ToObject<FuseMetrixSettings>();
                // Storage is kept only for loaded settings; defaults have none, so Save on them
                // throws.
                ss.Storage = storage;
                return ss;
            }
            else
            {
                return new FuseMetrixSettings();
            }
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public string Subdomain { get; set; }

        internal Uri BaseUrl
        {
            get
            {
                if (Subdomain == null)
                {
                    return null;
                }

                var subdomain = Subdomain.Substring(0, (Subdomain + @"/").IndexOf('/'));
                var url = "https://" + subdomain + ".fusemetrix.com/ws/";

                return new Uri(url);
            }
        }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();

            return storage.SetString(ConfigFileName, JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
