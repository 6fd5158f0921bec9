/*
 * Timeline entry payload that serializes in snake_case and leaves out null members.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Gripp.Api {
   [JsonObject(
      ItemNullValueHandling = NullValueHandling.Ignore,
      NamingStrategyType = typeof(SnakeCaseNamingStrategy)
   )]
   public class TimelineEntry {
      public string Message { get; set; }

      public int Company { get; set; }

      /// <summary>
      /// A Contact of 0, the int default, is omitted, while Company is always written, even when it
      /// is 0.
      /// </summary>
      [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
      public int Contact { get; set; }
   }
}
