using System;

namespace IXRIRIX.Domain.Misc
{
    public static class ObjectExtensions
    {
        // Runs the action on the object and returns the object, for use inside an expression.
        public static T Do<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}
