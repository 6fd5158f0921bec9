/*
 * Comment text plus its public flag, serialized as body and public, with value equality over both.
 */
#nullable enable

using Newtonsoft.Json;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class TicketComment
  {
    public string Body { get; set; }

    public bool Public { get; set; }


    public override bool Equals(object obj)
    {
      return obj is TicketComment o && Body == o.Body && Public == o.Public;
    }

    public override int GetHashCode()
    {
      // Hashes the two values joined as text, e.g. Public true and Body "hi" give "Truehi"; a null
      // Body adds nothing.
      return $"{Public}{Body}".GetHashCode();
    }
  }
}
