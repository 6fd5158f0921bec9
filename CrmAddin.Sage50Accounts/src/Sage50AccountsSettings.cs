/*
 * Holds the Sage 50 connection settings and stores them as indented JSON under the key config.json
 * in a key-value store. LoadAsync deserializes that key when it exists and otherwise returns
 * defaults. Only a loaded instance remembers its store, so calling Save on a fresh default
 * instance passes a null store and SaveTo throws ArgumentNullException. ConnectionString builds an
 * ODBC string from the fixed DSN name and the stored credentials.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Sage50Accounts
{
    internal class Sage50AccountsSettings
    {
        public const string ODBCName = "Addins.Sage50";

        public const int CurrentVersion = 1;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string[] EnabledRecordTypeNames { get; set; } = Sage50AccountsAddin.SupportedRecordTypeNames;

        [JsonProperty]
        public string Username { get; set; } = "";

        [JsonProperty]
        public string Password { get; set; } = "";

        [JsonProperty]
        public string DataPath { get; set; } = "";

        [JsonProperty]
        public string Driver { get; set; } = "";

        internal static async Task<Sage50AccountsSettings> LoadAsync(IKeyValueStorage storage)
        {
            if (await storage.HasKey("config.json").ConfigureAwait(false))
            {
                var json = await storage.GetString("config.json").ConfigureAwait(false);
                var result = JObject.Parse(json).ToObject<Sage50AccountsSettings>();
                // Storage is set only on this path, so Save later writes back to the store the
                // settings came from.
                result.Storage = storage;
                return result;
            }

            return new Sage50AccountsSettings();
        }

        /// <summary>
        /// The credentials go in exactly as stored. For example, Username "u" and Password "p" give
        /// "DSN=Addins.Sage50;Uid=u;Pwd=p".
        /// </summary>
        public string ConnectionString =>
            $"DSN={ODBCName};Uid={Username};Pwd={Password}";

        internal IKeyValueStorage Storage { get; private set; }

        internal Task Save() => SaveTo(Storage);

        internal Task SaveTo(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            var serializer = JsonSerializer.CreateDefault();
            // The store is not written into the JSON, because internal properties are left out by
            // default.
            var json = JObject.FromObject(this, serializer).ToString(Formatting.Indented);
            return storage.SetString("config.json", json);
        }
    }
}
