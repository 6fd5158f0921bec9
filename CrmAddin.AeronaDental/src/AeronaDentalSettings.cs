/*
 * Holds the connection settings and auth token, persisted as indented JSON under the "config.json"
 * key. LoadAsync either deserializes that key and remembers the storage it came from, or returns
 * defaults with no storage. Save writes back to the remembered storage, while SaveTo takes an
 * explicit one.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AeronaDental
{
    internal class AeronaDentalSettings
    {
        internal const int CurrentVersion = 1;

        internal static async Task<AeronaDentalSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var settings =
                    JObject.Parse(await storage.GetString("config.json").ConfigureAwait(false))
                        .ToObject<AeronaDentalSettings>();
                // Only settings loaded here get a Storage, so calling Save on defaults from either
                // fallback path reaches SaveTo with null and throws ArgumentNullException.
                settings.Storage = storage;
                return settings;
            }

            return new AeronaDentalSettings();
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = 1;
        public string ApiUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Pin { get; set; }
        public string AuthToken { get; set; }
        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save()
        {
            return SaveTo(Storage);
        }

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException(nameof(storage));

            var serializer = JsonSerializer.CreateDefault();
#pragma warning disable DangerousPatterns // Json.NET's ToString() method with parameters and JArray.ToString(Formatting)/JObject.ToString(Formatting) method should be avoided.
            // The internal Storage property is not public, so Json.NET's default serializer leaves
            // it out; every public property, AuthToken included, is written.
            return storage.SetString("config.json", JObject.FromObject(this, serializer).ToString(Formatting.Indented));
#pragma warning restore DangerousPatterns // Json.NET's ToString() method with parameters and JArray.ToString(Formatting)/JObject.ToString(Formatting) method should be avoided.
        }
    }
}
