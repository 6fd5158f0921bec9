/*
 * Holds the LDAP connection, search and attribute-mapping settings and stores them as indented
 * JSON under the "config.json" key of a key-value store. LoadAsync reads that JSON or returns
 * defaults, and in both cases remembers the store so Save can write back to it later. SaveTo
 * writes to whichever store it is given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System.Threading.Tasks;
using System;

namespace CrmAddin.Ldap
{
    internal class LdapSettings
    {
        internal static async Task<LdapSettings> LoadAsync(IKeyValueStorage storage) {
            if (await storage.HasKey("config.json").ConfigureAwait(false)) {
                var result = JsonConvert.DeserializeObject<LdapSettings>(await storage.GetString("config.json").ConfigureAwait(false), EnumConverterInstance);
                // Storage is internal, so Json.NET neither writes nor reads it. It has to be set
                // here after deserialization.
                result.Storage = storage;
                return result;
            }
            return new LdapSettings { Storage = storage };
        }


        internal const int CurrentVersion = 2;

        internal const string SimplePagedResultsControlOid = "1.2.840.113556.1.4.319";

        /// <summary>
        /// New instances start at CurrentVersion. The attribute controls what value a JSON file
        /// with no Version entry loads as.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Version { get; set; } = CurrentVersion;

        public string ServerUrl { get; set; }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public LdapSearchScope SearchScope { get; set; } = LdapSearchScope.Subtree;
        public string SearchBase { get; set; }

        public bool ValidateServerCertificate { get; set; } = true;
        public int TimeoutMilliseconds { get; set; } = 2000;

        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Defaults to false, so on fresh storage LoadConfig clears the "Keep connection open"
        /// checkbox that CreateControls starts checked.
        /// </summary>
        public bool StayConnected { get; set; }

        /// <summary>
        /// Null until mappings have been saved. LoadConfig treats null as an empty list.
        /// </summary>
        public FieldMap.Mapping[] Attributes { get; set; }

        // Only visible for LoadAsync and Save
        internal IKeyValueStorage Storage { get; private set; }

        private static readonly StringEnumConverter EnumConverterInstance = new StringEnumConverter();
        /// <summary>
        /// Throws ArgumentNullException for an instance not made by LoadAsync, because its Storage
        /// is null.
        /// </summary>
        internal Task Save() {
            return SaveTo(Storage);
        }
        internal Task SaveTo(IKeyValueStorage storage) {
            if(storage == null) {
                throw new ArgumentNullException(nameof(storage));
            }
            // The shared StringEnumConverter writes enums such as SearchScope by name, and
            // LoadAsync uses the same converter to read them back.
            string newConfig = JsonConvert.SerializeObject(this, Formatting.Indented, EnumConverterInstance);
            return storage.SetString("config.json", newConfig);
        }
    }

    // https://tools.ietf.org/html/rfc4511#section-4.5.1.2
    internal enum LdapSearchScope {
        /// <summary>
        /// Option list items are created with these values, and both LdapConfig and the cursor pass
        /// them unchanged to the paged search.
        /// </summary>
        Base     = 0,
        OneLevel = 1,
        Subtree  = 2
    }
}
