/*
 * Settings persisted as indented JSON under the single key "config.json". LoadAsync deserializes
 * that key, or gives defaults when it is absent, and SaveTo serializes the public properties back.
 * Settings loaded from storage remember it, so Save writes back without an argument. Default-built
 * settings have no storage, so calling Save on them throws ArgumentNullException.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;
using CrmAddin.Common;
using CrmAddin.Common.Events;

namespace CrmAddin.QuabeRex
{
    /// <summary>
    /// Strongly-typed settings class for QuabeRex add-in.
    /// </summary>
    internal class QuabeRexSettings : EventSettings
    {
        #region Public properties
        /// <summary>
        /// Subdomain becomes the host's first label; a null Subdomain gives an empty label.
        /// </summary>
        public string BaseApiUrl => $"https://{Subdomain}.quotevineapp.com/qvine/quotevine/api/v2/";
        #endregion

        #region Saved properties

        /// <summary>
        /// Populate with no DefaultValue attribute makes a stored file without Version read as 0,
        /// not CurrentVersion.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public override string Direction { get; set; } = "";

        /// <summary>
        /// Defaults here override the EventSettings values: all scopes, completed calls only, and
        /// no call directions.
        /// </summary>
        public override string Scope { get; set; } = "All";

        public override string[] CallTypes { get; set; } = new[] { "Completed" };

        public override string[] CallDirections { get; set; } = new string[0];
        public string ApiKey { get; set; }
        public string Subdomain { get; set; }
        public string AccountManager { get; set; }
        /// <summary>
        /// LoadConfig shows the host number when this is empty, and SaveConfig stores null when the
        /// box matches the host number.
        /// </summary>
        public string Extension { get; set; }
        #endregion

        #region Loading and saving (internal)
        internal const int CurrentVersion = 1;

        /// <summary>
        /// Malformed JSON makes JObject.Parse throw; nothing here catches it.
        /// </summary>
        internal static async Task<QuabeRexSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                // Properties missing from the JSON keep their initializer defaults, except
                // Version.
                var settings = json.ToObject<QuabeRexSettings>();
                // Only settings that come through this path remember their storage.
                settings.Storage = storage;
                return settings;
            }

            return new QuabeRexSettings();
        }
        /// <summary>
        /// Internal, so Json.NET neither writes nor reads it.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }
        /// <summary>
        /// Throws ArgumentNullException when the settings were created with new instead of loaded.
        /// </summary>
        internal Task Save() => SaveTo(Storage);
        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
            // Public get-only properties such as BaseApiUrl are written too; internal members are
            // left out.
            var jObject = JObject.FromObject(this, serializer);
            // Replaces the whole stored object under the same key LoadAsync reads.
            return storage.SetString("config.json", jObject.ToString(Formatting.Indented));
        }
        #endregion
    }
}
