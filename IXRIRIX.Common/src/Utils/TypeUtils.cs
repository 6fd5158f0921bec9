/*
 * Looks up a type by full name in each assembly currently loaded in the application domain.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Utils
{
    public static class TypeUtils
    {
        public static IEnumerable<Type> FindTypesByName(String fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // throwOnError is false, so an assembly lacking the type gives null instead of an
                // exception; matches from several assemblies are all yielded, lazily.
                var type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    yield return type;
                }
            }
        }
    }
}
