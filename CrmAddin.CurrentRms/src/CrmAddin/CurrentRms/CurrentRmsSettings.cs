using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.CurrentRms
{
    // The add-in's settings, kept as JSON under "config.json" in its storage.
    internal class CurrentRmsSettings
    {
        public string Subdomain { get; set; }
        public string ApiKey { get; set; }
        // The user who owns organisations created from here.
        public long NewRecordOwner { get; set; }

        internal static async Task<CurrentRmsSettings> LoadAsync(IKeyValueStorage storage) =>
            await storage.HasKey("config.json").ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<CurrentRmsSettings>()
                : new CurrentRmsSettings();

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString("config.json", JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
