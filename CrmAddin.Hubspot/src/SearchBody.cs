/*
 * Shapes the JSON body of a CRM search request: filter groups, sort rules, requested properties, a
 * limit and an after value.
 */
namespace CrmAddin.Hubspot
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Serialization;

  /// <summary>
  /// Null properties are left out of the JSON, while Limit is always written.
  /// </summary>
  [JsonObject( NamingStrategyType = typeof( CamelCaseNamingStrategy ), ItemNullValueHandling = NullValueHandling.Ignore )]
  internal class SearchBody
  {
    [JsonProperty]
    internal FilterGroup[] FilterGroups { get; set; }
    [JsonProperty]
    internal SortingRule[] Sorts { get; set; }
    [JsonProperty]
    internal string[] Properties { get; set; }
    [JsonProperty]
    internal int Limit { get; set; }
    [JsonProperty]
    internal string After { get; set; }
  }
}
