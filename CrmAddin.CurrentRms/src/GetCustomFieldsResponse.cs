/*
 * One page of custom field definitions; the paging loop stops using its row count and array
 * length.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class GetCustomFieldsResponse
    {
        public CustomField[] CustomFields { get; set; }
        public ListMetaData Meta { get; set; }
    }
}
