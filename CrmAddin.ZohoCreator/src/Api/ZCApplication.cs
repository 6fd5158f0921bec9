/*
 * Metadata of one Zoho Creator application, bound from JSON with snake_case names, so
 * ApplicationName reads "application_name" and LinkName reads "link_name".
 */
using Newtonsoft.Json;

namespace CrmAddin.ZohoCreator.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class ZCApplication
    {
        public string ApplicationName { get; set; }
        public string DateFormat { get; set; }
        public string CreationDate { get; set; }
        public string LinkName { get; set; }
        public int Category { get; set; }
        public string TimeZone { get; set; }
        public string CreatedBy { get; set; }
        public string WorkspaceName { get; set; }
    }
}
