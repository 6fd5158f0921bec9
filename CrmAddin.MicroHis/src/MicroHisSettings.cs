/*
 * Holds the add-in settings and persists them as one indented JSON document under a single storage
 * key. LoadAsync returns defaults when the key is absent. It remembers the storage only when data
 * was read, and that storage is where Save writes back.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MicroHis
{
    internal class MicroHisSettings
    {
        public const int CurrentVersion = 1;

        private const string ConfigKey = "config.json";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        [JsonProperty]
        public string CallHandlerExePath { get; set; } = "";

        public MicroHisSettings()
        {
        }

        internal static async Task<MicroHisSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey(ConfigKey).ConfigureAwait(false))
            {
                var dt =
                    JObject.Parse(
                        await storage.GetString(ConfigKey).ConfigureAwait(false));
                var result = dt
                    .ToObject<MicroHisSettings>();
                // Recorded so Save can write back to the same storage; the defaults returned below
                // carry no storage.
                result.Storage = storage;
                return result;
            }

            return new MicroHisSettings();
        }

        internal IKeyValueStorage Storage { get; private set; }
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
            // Only the public properties, Version and CallHandlerExePath, are written, and the
            // whole value under the key is replaced.
            var o = JObject.FromObject(this, serializer);
            return storage.SetString(ConfigKey, o.ToString(Formatting.Indented));
        }
    }
}
