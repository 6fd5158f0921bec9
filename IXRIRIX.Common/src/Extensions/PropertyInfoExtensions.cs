/*
 * Reflection helpers that look at a property's declared type, either to test whether it is a
 * collection whose elements can be assigned to T, or to get the element type of a List<T>.
 */
using System;
using System.Collections;
using System.Reflection;

namespace IXRIRIX.Common.Extensions
{
	public static class PropertyInfoExtensions
	{
        public static bool IsEnumerableOf<T>(this PropertyInfo pinfo)
        {
            var propertyType = pinfo.PropertyType;
            // Anything that is not IEnumerable fails here, before any element type is examined.
            if (!typeof(IEnumerable).IsAssignableFrom(propertyType))
                return false;

            if (propertyType.IsArray)
            {
                var elementType = propertyType.GetElementType();
                return typeof(T).IsAssignableFrom(elementType);
            }
                
            if (propertyType.IsGenericType)
            {
                // Only the first generic argument is checked, so for a Dictionary<K,V> property
                // this tests the key type K.
                var elementType = propertyType.GetGenericArguments()[0];
                return typeof(T).IsAssignableFrom(elementType);
            }

            // Non-generic, non-array enumerables such as string or ArrayList end here and return
            // false.
            return false;
        }

        public static Type GetGenericListType(this PropertyInfo pinfo)
        {
            var propertyType = pinfo.PropertyType;
            // Only the exact List<> definition passes; types derived from it, or IList<T>
            // properties, reach the throw.
            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                return propertyType.GetGenericArguments()[0];

            throw new InvalidOperationException("Not a list!");
        }
    }
}
