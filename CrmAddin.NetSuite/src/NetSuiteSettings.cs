using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.Storage;

namespace CrmAddin.NetSuite
{
    internal class NetSuiteSettings
    {
        private const string Key = "config.json";

        public string Account { get; set; }
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string TokenId { get; set; }
        public string TokenSecret { get; set; }
        public string SubsidiaryId { get; set; }
        public List<AbfdProperties> CustomFields { get; set; } = new List<AbfdProperties>();

        internal static async Task<NetSuiteSettings> LoadAsync(IKeyValueStorage storage)
            => storage != null && await storage.HasKey(Key).ConfigureAwait(false)
                ? JsonConvert.DeserializeObject<NetSuiteSettings>(await storage.GetString(Key).ConfigureAwait(false))
                : new NetSuiteSettings();

        internal Task SaveTo(IKeyValueStorage storage) => storage.SetString(Key, JsonConvert.SerializeObject(this));
    }
}
