/*
 * Stores the add-in settings as indented JSON under the config.json key of the host storage, and
 * reads them back. LoadAsync remembers the storage it read from so that Save can write back to it.
 * Settings created fresh, or when the key is missing, have no storage, and Save then throws
 * ArgumentNullException. Direction and Scope are fixed to All, and CallTypes defaults to four
 * event kinds.
 */
using System;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Codas
{
    internal class CodasSettings : EventSettings
    {
        internal const int CurrentVersion = 1;


        internal static async Task<CodasSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var configString = await storage.GetString("config.json").ConfigureAwait(false);
                var config = JObject.Parse(configString);
                var settings = config.ToObject<CodasSettings>();
                settings.Storage = storage;
                return settings;
            }

            return new CodasSettings();
        }


        public string Url { get; set; }

        public string ApiKey { get; set; }
        public bool EventsEnabled { get; set; }
        public string ExePath { get; set; }
        public bool AddLogParam { get; set; }
        public override string Direction => "All";
        public override string Scope => "All";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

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
            // Storage is internal, so the default serializer leaves it out of the saved JSON.
            var json = JObject.FromObject(this, serializer);

            return storage.SetString("config.json", json.ToString(Formatting.Indented));
        }

        internal IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Each entry must have at least three characters, because CallChanged truncates entries to
        /// three when it logs a filtered event.
        /// </summary>
        public override string[] CallTypes { get; set; } = new[] { "Missed", "Ringing", "Connected", "Completed" };
    }
}
