/*
 * Call details attached to a ticket as snake_case JSON. Equality covers From, To, AnsweredById,
 * StartedAt and CallDuration.
 */
#nullable enable

using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrmAddin.Zendesk.Api
{
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
  internal class VoiceComment
  {
    public UInt64? AnsweredById { get; set; }

    /// <summary>
    /// CallDuration and StartedAt are not nullable, so they are always written, even at 0 or the
    /// default timestamp.
    /// </summary>
    public int CallDuration { get; set; }

    public string From { get; set; }

    public string To { get; set; }

    public DateTimeOffset StartedAt { get; set; }


    public override bool Equals(object obj)
    {
      return obj is VoiceComment o && CallDuration == o.CallDuration && EqualityComparer<string>.Default.Equals(From, o.From) && EqualityComparer<string>.Default.Equals(To, o.To) && AnsweredById == o.AnsweredById && StartedAt == o.StartedAt;
    }

    public override int GetHashCode()
    {
      // Mixes the same five fields that Equals compares, so equal instances hash alike. Null
      // strings and a null AnsweredById hash to 0 through their default comparers.
      int hashCode = 790838525;
      hashCode = hashCode * -1521134295 + CallDuration.GetHashCode();
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(From);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(To);
      hashCode = hashCode * -1521134295 + StartedAt.GetHashCode();
      hashCode = hashCode * -1521134295 + AnsweredById.GetHashCode();
      return hashCode;
    }
  }
}
