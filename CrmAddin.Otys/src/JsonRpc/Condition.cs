/*
 * Data shapes for an Otys search request. SearchParamters holds the requested fields, paging, a
 * root condition and a total-count flag. Condition is the base of a small tree whose type string
 * marks a node as a leaf comparison ("COND") or a list of child conditions (default "OR").
 */
using System.Collections.Generic;

namespace CrmAddin.Otys.JsonRpc
{


    internal class SearchParamters
    {
        public object what;
        public int limit;
        public int offset;
        public Condition condition = new Condition();
        public int getTotalCount = 1;
    }


    internal class Condition
    {
        public virtual string type { get; set; } = "";
    }

    internal class ConditionList : Condition
    {
        public override string type { get; set; } = "OR";
        /// <summary>
        /// Holds any Condition subtype, so lists can nest inside lists.
        /// </summary>
        public List<Condition> items = new List<Condition>();
    }


    internal class ConditionItem : Condition
    {
        internal const string EqualsTo = "EQ";
        internal const string NotEqualsTo = "NE";

        internal const string GreaterThanOrEqualTo = "GE";
        internal const string GreaterThan = "GT";

        internal const string LessThanOrEqualTo = "LE";
        internal const string LessThan = "LT";

        internal const string Like = "LIKE";

        internal const string BoolIsTrue = "T";
        internal const string BoolIsFalse = "F";

        internal const string NotLike = "NLIKE";


        public override string type { get; set; } = "COND";

        public string field;
        public string op;
        public string param;

        internal ConditionItem(string field, string operation, string value)
        {
            this.field = field;
            op = operation;
            param = value;
        }

    }
}
