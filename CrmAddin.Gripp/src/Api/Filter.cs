/*
 * Describes one search condition, serialized as a JSON object with field, operator and value keys,
 * plus value2 when it is set.
 */
using Newtonsoft.Json;

namespace CrmAddin.Gripp.Api
{
    public class Filter
    {
        /// <summary>
        /// These are the operator strings sent under the operator key; the constructor accepts any
        /// string as op and does not check it against them.
        /// </summary>
        public const string IsIn = "in";
        public const string IsNotIn = "notin";
        public const string IsEqualTo = "equals";
        public const string IsNotEqualTo = "notequals";
        public const string IsBetween = "between";
        public const string IsGreaterThanOrEqualTo = "greaterequals";
        public const string IsGreaterThan = "greater";
        public const string IsLessThanOrEqualTo = "lessequals";
        public const string IsLessThan = "less";
        public const string IsLike = "like";
        public const string IsNull = "isnull";
        public const string IsNotNull = "isnotnull";

        [JsonProperty("field")]
        public string Field { get; }
        [JsonProperty("operator")]
        public string Operator { get; }
        [JsonProperty("value")]
        public object Value { get; }
        /// <summary>
        /// Left out of the JSON when null, so single-value operators send no value2; set it only
        /// for a two-bound operator such as between.
        /// </summary>
        [JsonProperty("value2", NullValueHandling = NullValueHandling.Ignore)]
        public object Value2 { get; }

        public Filter(string field, string op, object value, object value2 = null)
        {
            Field = field;
            Operator = op;
            Value = value;
            Value2 = value2;
        }
    }
}
