/*
 * Maps one JSON phone entry; the phone_type_name key binds to PhoneTypeName through the snake_case
 * strategy.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Phone
    {
        public string Number { get; set; }
        public string PhoneTypeName { get; set; }
    }
}
