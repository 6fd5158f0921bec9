/*
 * Wrapper matching a JSON body whose single ticket property holds the Ticket.
 */
#nullable enable

using Newtonsoft.Json;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class TicketResult
  {
    public Ticket Ticket { get; set; }
  }
}
