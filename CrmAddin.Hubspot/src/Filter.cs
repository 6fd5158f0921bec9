/*
 * Holds one search criterion, a CRM property name, an operator and a value, serialized with
 * camelCase names as propertyName, operator and value.
 */
namespace CrmAddin.Hubspot
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Serialization;

  [JsonObject( NamingStrategyType = typeof( CamelCaseNamingStrategy ) )]
  internal class Filter
  {
    internal Filter( string property, string op, object value )
    {
      PropertyName = property;
      Operator = op;
      Value = value;
    }

    /// <summary>
    /// JsonProperty is needed for Json.NET to write these internal properties.
    /// </summary>
    [JsonProperty]
    internal string PropertyName { get; set; }
    [JsonProperty]
    internal string Operator { get; set; }
    [JsonProperty]
    internal object Value { get; set; }

    internal static class SearchOperator
    {
      internal const string EqualTo = "EQ";
      internal const string Contains = "CONTAINS_TOKEN";
      internal const string GreaterThan = "GT";
      internal const string HasProperty = "HAS_PROPERTY";
    }
  }
}
