/*
 * Request body for creating a ticket shown to an agent; DisplayToAgent is written even when it is
 * 0.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class CreateTicketRequest
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public ulong DisplayToAgent { get; set; }

        public Ticket Ticket { get; set; }
    }
}
