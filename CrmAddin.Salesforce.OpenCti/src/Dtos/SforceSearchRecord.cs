/*
 * One search hit with an Id plus nullable name, contact type and telephone strings; it does not
 * derive from SforceObjectRecord.
 */
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceSearchRecord
    {
        public string Id { get; set; } = null!; // returned by API
        public string? ContactName { get; set; }
        public string? ContactType { get; set; }
        public string? Telephone { get; set; }
    }
}
