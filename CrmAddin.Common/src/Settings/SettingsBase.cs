/*
 * Base for addin settings kept as indented JSON under the key config.json in key-value storage.
 * LoadAsync deserializes the stored object, or creates a new one stamped with CurrentVersion when
 * the key is absent. In both cases it keeps the storage, so Save writes back to it.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Common.Settings
{
    public abstract class SettingsBase
    {
        protected abstract int CurrentVersion { get; }

        public static async Task<T> LoadAsync<T>(IKeyValueStorage storage)
            where T : SettingsBase, new()
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                // Stored settings keep the Version they were saved with; only newly created
                // settings get CurrentVersion.
                var s = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<T>();
                s.Storage = storage;
                return s;
            }
            else
            {
                var s = new T();

                s.Version = s.CurrentVersion;
                s.Storage = storage;

                return s;
            }
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; }

        protected IKeyValueStorage Storage { get; private set; }

        /// <summary>
        /// Settings not created by LoadAsync have no storage, so Save throws ArgumentNullException.
        /// </summary>
        public Task Save() { return this.SaveTo(this.Storage); }

        public Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null) { throw new ArgumentNullException(nameof(storage)); }

            var json = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, json).ToString(Formatting.Indented));
        }
    }
}
