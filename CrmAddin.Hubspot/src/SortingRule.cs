/*
 * Describes one sort for a search request, serialized as propertyName and direction; Direction
 * takes one of the SortOrder strings.
 */
namespace CrmAddin.Hubspot
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Serialization;

  [JsonObject( NamingStrategyType = typeof( CamelCaseNamingStrategy ) )]
  internal class SortingRule
  {
    [JsonProperty]
    internal string PropertyName { get; set; }
    [JsonProperty]
    internal string Direction { get; set; }

    internal static class SortOrder
    {
      internal const string Descending = "DESCENDING";
      internal const string Ascending = "ASCENDING";
    }
  }
}
