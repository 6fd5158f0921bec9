/*
 * Base for the record types: a non-null Id and an optional entityApiName.
 */
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceObjectRecord
    {
        public string Id { get; set; } = null!; // returned by API

        public string? entityApiName { get; set; }
    }
}
