/*
 * One condition of a HubSpot search, made of a property name, an operator and a value, and written
 * as camelCase JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api
{
    /// <summary>
    /// https://developers.hubspot.com/docs/api/crm/search
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    internal class Filter
    {
        [JsonProperty]
        internal string PropertyName { get; set; }

        [JsonProperty]
        internal string Operator{ get; set; }

        /// <summary>
        /// Value is an object so it can carry a string phrase or null, as the HAS_PROPERTY filters
        /// built for companies do.
        /// </summary>
        [JsonProperty]
        internal object Value { get; set; }

        internal Filter(string property, string op, object value)
        {
            PropertyName = property;
            Operator = op;
            Value = value;
        }

        /// <summary>
        /// https://developers.hubspot.com/docs/api/crm/search
        /// </summary>
        internal static class SearchOperator
        {
            internal const string EqualTo = "EQ";
            /// <summary>
            /// Contains is sent as the CONTAINS_TOKEN operator; the entity search code here uses
            /// only Contains and HasProperty.
            /// </summary>
            internal const string Contains = "CONTAINS_TOKEN";
            internal const string GreaterThan = "GT";
            internal const string AtLeast = "GTE";
            internal const string AtMost = "LTE";
            internal const string HasProperty = "HAS_PROPERTY";
        }
    }


}
