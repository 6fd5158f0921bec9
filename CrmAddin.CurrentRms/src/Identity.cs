/*
 * Login identity of a member; its email is read only for User members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Identity
    {
        public string Email { get; set; }
    }
}
