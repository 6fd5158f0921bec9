using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.Extensions
{
    public static class TypeExtensions
    {
        public static object GetDefaultValue(this Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        // Base classes and interfaces of the type.
        public static IEnumerable<Type> GetParentTypes(this Type type)
        {
            foreach (var i in type.GetInterfaces()) yield return i;
            for (var t = type.BaseType; t != null; t = t.BaseType) yield return t;
        }

        // True when the type, a base class or an interface is built from genericTypeDefinition.
        public static bool IsTheGenericType(this Type type, Type genericTypeDefinition) =>
            FindGeneric(type, genericTypeDefinition) != null;

        // Generic arguments of that constructed type.
        public static Type[] GetGenericArgumentsEx(this Type type, Type genericTypeDefinition) =>
            FindGeneric(type, genericTypeDefinition)?.GetGenericArguments() ?? Type.EmptyTypes;

        private static Type FindGeneric(Type type, Type genericTypeDefinition) =>
            new[] { type }.Concat(type.GetParentTypes())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == genericTypeDefinition);
    }
}
