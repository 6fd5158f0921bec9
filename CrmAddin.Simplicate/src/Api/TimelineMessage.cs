/*
 * Defines the JSON body of a timeline message: content, display date and the employee, person or
 * organization it links to, with snake_case names such as linked_to and display_date.
 */
using System;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Simplicate.Api
{
  using Newtonsoft.Json;

  [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
  public class TimelineMessage
  {
    public LinkedTo LinkedTo { get; set; }
    public string Content { get; set; }

    /// <summary>
    /// Uses SimplicateDateTimeConverter instead of the default date format.
    /// </summary>
    [JsonConverter(typeof(SimplicateDateTimeConverter))]
    public DateTime DisplayDate { get; set; }
  }

  /// <summary>
  /// Null ids are omitted when serializing, so only the ids that are set appear.
  /// </summary>
  [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
  public class LinkedTo
  {
    public string EmployeeId { get; set; }
    public string PersonId { get; set; }
    public string OrganizationId { get; set; }
  }
}
