/*
 * Plain data object describing one field, read and written as JSON by Json.NET.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using IXRIRIX.Common.CrmAddin;
namespace CrmAddin.NetSuite
{
    internal class AbfdProperties
    {
        public string Id { get; set; }
        /// <summary>
        /// Written as the enum member's name, not its number; reading accepts the name too.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public FieldType FieldType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public FieldWellKnownName WellKnownName { get; set; }
        public string Name { get; set; }
        public int Ordinal { get; set; }
    }
}
