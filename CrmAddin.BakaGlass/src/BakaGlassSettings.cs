/*
 * Addin settings stored as indented JSON under the single key "config.json". LoadAsync returns
 * defaults when that key is absent. Storage is set only when settings are loaded from storage, so
 * Save on a default instance throws, and SaveTo must be given storage explicitly.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CrmAddin.Common.Events;
using IXRIRIX.Common.Storage;

namespace CrmAddin.BakaGlass
{
    /// Class that wrapps the settings for Baka Glass
    internal class BakaGlassSettings : EventSettings
    {
        public const int CurrentVersion = 1;

        internal static async Task<BakaGlassSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // Malformed JSON makes Parse throw; that exception is not caught here.
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<BakaGlassSettings>();
                settings.Storage = storage;

                return settings;
            }

            return new BakaGlassSettings();

        }

        public string Subdomain { get; set; }       

        /// <summary>
        /// Populate makes a stored config with no Version field load as 0, which lets the upgrade
        /// step find it older than CurrentVersion.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public override string Direction { get; set; } = "Inbound";

        public override string Scope { get; set; } = "All";

        public override string[] CallTypes { get; set; } = new[] { "Ringing", "Completed" };

        /// <summary>
        /// Internal, so the default serializer does not write it into the JSON.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
                throw new ArgumentNullException(nameof(storage));

            var s = JsonSerializer.CreateDefault();

            return storage.SetString("config.json", JObject.FromObject(this, s).ToString(Formatting.Indented));
        }
    }
}
