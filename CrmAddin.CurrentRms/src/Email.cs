/*
 * One member email address, whose type name becomes the address book field label.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Email
    {
        public string Address { get; set; }
        public string EmailTypeName { get; set; }
    }
}
