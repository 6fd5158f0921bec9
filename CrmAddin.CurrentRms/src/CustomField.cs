/*
 * Custom field definition. MemberRecordType shows Name as the phone label and uses
 * DocumentLayoutName as the key into a member's custom_fields object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CustomField
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string DocumentLayoutName { get; set; }
        public string FieldTypeName { get; set; }
        public long FieldType { get; set; }
        public long SortOrder { get; set; }
    }
}
