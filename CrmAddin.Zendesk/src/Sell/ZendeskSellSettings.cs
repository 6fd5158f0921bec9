/*
 * Holds the add-in's settings and persists them as indented JSON under the config.json key of a
 * key-value storage. LoadAsync reads that entry when present and binds the result to the storage
 * it came from, so Save later writes back to the same place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Zendesk.Sell
{
    internal class ZendeskSellSettings
    {
        internal const String ApiBaseUrl = "https://api.getbase.com/v2/";
        internal const String PopBaseUrl = "https://app.futuresimple.com";
        public const Int32 CurrentVersion = 1;

        /// <summary>
        /// With no stored config.json, defaults are returned on the same storage, so Save on
        /// that instance writes there.
        /// </summary>
        internal static async Task<ZendeskSellSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings = JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false)).ToObject<ZendeskSellSettings>();
                // Storage isn't part of the JSON, so it is attached after deserializing.
                settings.Storage = storage;
                return settings;
            }
            return new ZendeskSellSettings { Storage = storage };
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Int32 Version { get; set; } = CurrentVersion;

        public String AccessToken { get; set; }

        public String[] EnabledRecordTypeNames { get; set; } = ZendeskSellAddin.SupportedRecordTypeNames;

        /// <summary>
        /// Internal, so Json.NET's default contract neither writes nor reads it.
        /// </summary>
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            // Settings made with new rather than LoadAsync have no Storage, so Save on them throws
            // here.
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            var serializer = JsonSerializer.CreateDefault();
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Newtonsoft.Json.Formatting.Indented));
        }
    }
}
