/*
 * Each Criterion supplies one entry of an Odoo search domain through Value. A Comparison is a
 * field, operator, value triple, and LogicalOr is the "|" prefix marker that joins the next two
 * entries.
 */
namespace CrmAddin.Odoo.JsonRpc
{
    internal abstract class Criterion
    {
        internal abstract object Value { get; }
    }

    internal class LogicalOr : Criterion
    {
        internal override object Value => "|";
    }

    internal class Comparison : Criterion
    {
        internal const string EqualsTo = "=";
        internal const string ExactLike = "=like";
        internal const string Like = "like";
        internal const string ILike = "ilike";
        internal const string ExactILike = "=ilike";
        internal const string In = "in";
        internal const string GreaterThanOrEqualTo = ">=";
        internal const string LessThanOrEqualTo = "<=";

        readonly object[] _value;

        internal Comparison(string fieldName, string @operator, object value)
        {
            // The array is kept in field, operator, value order because each domain entry is read
            // in that order.
            _value = new[] { fieldName, @operator, value };
        }

        internal override object Value => _value;
        /// <summary>
        /// This asks for id -1, which matches nothing while record ids stay positive. It gives an
        /// empty result without leaving the domain empty.
        /// </summary>
        internal static Comparison AlwaysFalse { get; } = new Comparison("id", Comparison.EqualsTo, -1);
    }
}
