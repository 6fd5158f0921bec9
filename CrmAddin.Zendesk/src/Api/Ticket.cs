/*
 * Ticket payload exchanged with the Zendesk API as snake_case JSON, e.g. ExternalId becomes
 * external_id. Null properties are dropped when serializing, and Comment and VoiceComment nest as
 * their own JSON objects. Equals and GetHashCode give the ticket value equality over its listed
 * fields.
 */
#nullable enable

using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class Ticket
  {
    /// <summary>
    /// An Id of 0 is the default and is omitted from the JSON, so a ticket without an id serializes
    /// with no id field.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public UInt64 Id { get; set; }

    public string ExternalId { get; set; }

    public string Type { get; set; }

    public string Subject { get; set; }

    public TicketComment Comment { get; set; }

    public string Priority { get; set; }

    public string Status { get; set; }

    public UInt64? CustomStatusId { get; set; }

    public UInt64? RequesterId { get; set; }

    public UInt64? AssigneeId { get; set; }

    public int ViaId { get; set; }

    public VoiceComment VoiceComment { get; set; }


    public override bool Equals(object obj)
    {
      // Strings and nullable ids compare by value and Comment goes through TicketComment.Equals;
      // CustomStatusId is not part of equality or the hash.
      return obj is Ticket o && Id == o.Id && VoiceComment == o.VoiceComment && ExternalId == o.ExternalId && Type == o.Type && Subject == o.Subject && Equals(Comment, o.Comment) && Priority == o.Priority && Status == o.Status && RequesterId == o.RequesterId && AssigneeId == o.AssigneeId && ViaId == o.ViaId;
    }

    public override int GetHashCode()
    {
      // Folds each field's hash in by multiply-and-add in a fixed order. Null strings and null
      // nested objects hash through EqualityComparer.Default without throwing.
      int hashCode = 742549426;
      hashCode = hashCode * -1521134295 + Id.GetHashCode();
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ExternalId);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Type);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Subject);
      hashCode = hashCode * -1521134295 + EqualityComparer<TicketComment>.Default.GetHashCode(Comment);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Priority);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Status);
      hashCode = hashCode * -1521134295 + RequesterId.GetHashCode();
      hashCode = hashCode * -1521134295 + AssigneeId.GetHashCode();
      hashCode = hashCode * -1521134295 + ViaId.GetHashCode();
      hashCode = hashCode * -1521134295 + EqualityComparer<VoiceComment>.Default.GetHashCode(VoiceComment);
      return hashCode;
    }
  }
}
