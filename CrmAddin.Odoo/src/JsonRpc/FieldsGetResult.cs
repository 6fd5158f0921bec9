/*
 * Models a JSON-RPC reply whose result maps each field name to its definition, with JSON keys read
 * in snake_case. Each definition holds flags, a label and a name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.JsonRpc
{
    // ReSharper disable once ClassNeverInstantiated.Global

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class FieldsGetResult
    {
        public string Jsonrpc { get; set; }
        public int Id { get; set; }
        public IReadOnlyDictionary<string, FieldDef> Result { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class FieldDef
    {
        public bool Readonly { get; set; }
        public bool Required { get; set; }
        public bool Searchable { get; set; }
        /// <summary>
        /// Binds the JSON key "string" to this property explicitly.
        /// </summary>
        [JsonProperty("string")] public string DisplayString { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Internal, so the default Newtonsoft resolver neither reads nor writes it.
        /// </summary>
        internal AddressBookFieldDescriptor Descriptor { get; set; }
        /// <summary>
        /// Starts as false until code sets it.
        /// </summary>
        internal bool MakeAvailableForCreate { get; set; } = false;
    }
}
