/*
 * Holds the service connection settings and persists them as indented JSON under the "config.json"
 * key. LoadAsync deserializes that entry and attaches the storage, so Save writes back to the same
 * store.
 */
namespace CrmAddin.SurveyBooker
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Threading.Tasks;
    using IXRIRIX.Common.Storage;

    internal class SurveyBookerSettings
    {
        internal const string SandboxApiUrl = "https://sandboxapi.surveybooker.co.uk/api/callSoftware/";
        internal const string ApiUrl = "https://api.surveybooker.co.uk/api/callSoftware/";
        internal const string ApiKeyHeaderName = "x-surveybooker-api-key";

        internal const int CurrentVersion = 1;

        internal static async Task<SurveyBookerSettings> LoadAsync(IKeyValueStorage storage)
        {
            // When no config exists, defaults are returned without Storage, so Save on them throws
            // until SaveTo is used.
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var contents = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false));
                var settings = contents.ToObject<SurveyBookerSettings>();
                settings.Storage = storage;

                return settings;
            }

            return new SurveyBookerSettings();
        }

        /// <summary>
        /// Populate fills Version with its default when the stored JSON has no value for it.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public bool Sandbox { get; set; }

        public string ApiKey { get; set; }

        public string Host { get; set; }

        /// <summary>
        /// Storage is not serialized-relevant here; it is set only by LoadAsync and used by Save as
        /// the write target.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return this.SaveTo(this.Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            // Every public property is written, including ApiKey, overwriting any previous config
            // entry.
            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString(
                "config.json",
                JObject.FromObject(this, serializer).ToString(Formatting.Indented));
        }
    }
}
