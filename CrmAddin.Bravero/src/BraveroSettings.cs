/*
 * Holds the add-in's stored settings and reads and writes them as indented JSON under the
 * config.json key. LoadAsync returns defaults when the key is absent. Only settings loaded from
 * storage remember that storage for Save.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Bravero
{
    class BraveroSettings : EventSettings
    {
        /// <summary>
        /// These defaults apply to new settings and to any of these keys the stored JSON leaves
        /// out.
        /// </summary>
        public override string Direction { get; set; } = "All";
        public override string Scope { get; set; } = "All";
        public override string[] CallTypes { get; set; } = new[] { "Ringing", "Missed", "Connected", "Completed" };

        public const int CurrentVersion = 1;
        /// <summary>
        /// Built from a fixed host with Tenant as a path segment; a null Tenant gives an empty
        /// segment.
        /// </summary>
        public string ApiBase { get { return "https://cloud.bravero.com/" + Tenant + "/api/v1/"; } } 

        internal static async Task<BraveroSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settingsJson = await storage.GetString("config.json").ConfigureAwait(false);
                JObject jObject = JObject.Parse(settingsJson);
                var obj = jObject.ToObject<BraveroSettings>();
                obj.Storage = storage;
                return obj;
            }
            return new BraveroSettings();
        }

        /// <summary>
        /// Populate sets a missing Version to 0, which is below CurrentVersion, so the add-in
        /// upgrades and resaves such files.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public string Password { get; set; }
        [JsonProperty]
        public string Tenant { get; set; }

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Throws ArgumentNullException for settings that were not loaded from storage.
        /// </summary>
        internal Task Save() => this.SaveTo(this.Storage);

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
