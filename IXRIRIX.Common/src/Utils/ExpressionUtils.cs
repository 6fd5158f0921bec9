/*
 * Extracts the member name from a property-access lambda, so x => x.Name gives Name.
 */
using System.Linq.Expressions;

namespace IXRIRIX.Common.Utils
{
    public static class ExpressionUtils
    {
        public static string PropertyName<T>(Expression<System.Func<T, object>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body == null)
                body = ((UnaryExpression)expression.Body).Operand as MemberExpression;

            return body.Member.Name;
        }
    }
}
