using System;
using System.Linq;

namespace CrmAddins.Telleren
{
    internal static class TypeExtensions
    {
        // Calls the public constructor with the most parameters that the given non-null arguments can all fill (by type);
        // null when there is none.
        public static object CreateInstanceWithBestAvailableConstructor(this Type type, params object[] args)
        {
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var values = ctor.GetParameters().Select(p => args.FirstOrDefault(a => a != null && p.ParameterType.IsInstanceOfType(a))).ToArray();
                if (values.All(v => v != null))
                {
                    return ctor.Invoke(values);
                }
            }

            return null;
        }
    }
}
