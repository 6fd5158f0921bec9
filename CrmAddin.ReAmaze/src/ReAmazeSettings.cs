using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ReAmaze
{
    // The add-in's settings, kept as JSON under "config.json" in its storage.
    internal class ReAmazeSettings
    {
        public string Subdomain { get; set; }
        public string LoginEmail { get; set; }
        public string ApiToken { get; set; }

        internal static async Task<ReAmazeSettings> LoadAsync(IKeyValueStorage storage) =>
            await storage.HasKey("config.json").ConfigureAwait(false)
                ? JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<ReAmazeSettings>()
                : new ReAmazeSettings();

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));
            return storage.SetString("config.json", JObject.FromObject(this).ToString(Formatting.Indented));
        }
    }
}
