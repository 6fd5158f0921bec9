/*
 * Orders items depth-first so each item comes after everything its dependencies function returns,
 * using one visited set shared across all starting items. Items reached only through dependencies
 * are included in the result too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyWebWindow.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> TopologicalSort<T>(this IEnumerable<T> source,
            Func<T, IEnumerable<T>> dependencies,
            bool throwOnCycle = false)
        {
            var sorted = new List<T>();
            var visited = new HashSet<T>();

            foreach (var item in source)
                Visit(item, visited, sorted, dependencies, throwOnCycle);

            return sorted;
        }

        private static void Visit<T>(T item, HashSet<T> visited, List<T> sorted, Func<T, IEnumerable<T>> dependencies,
            bool throwOnCycle)
        {
            if (!visited.Contains(item))
            {
                visited.Add(item);

                foreach (var dep in dependencies(item))
                    Visit(dep, visited, sorted, dependencies, throwOnCycle);

                sorted.Add(item);
            }
            else
            {
                // An item already visited but not yet in sorted is still on the current recursion
                // path, so meeting it again means a cycle; without throwOnCycle the cycle is cut
                // silently and the item keeps its later place.
                if (throwOnCycle && !sorted.Contains(item))
                    throw new Exception("Cyclic dependency found");
            }
        }
    }
}
