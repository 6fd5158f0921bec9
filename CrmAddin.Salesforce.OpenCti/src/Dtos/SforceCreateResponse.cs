/*
 * Carries the recordId value, serialized under that exact lowercase name.
 */
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceCreateResponse
    {
        public string? recordId { get; set; }
    }
}
