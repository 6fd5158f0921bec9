using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> ToEnumerableWithNullCheck<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();

        public static T[] ToArrayWithNullCheck<T>(this IEnumerable<T> source) => source?.ToArray() ?? new T[0];

        public static List<T> ToListWithNullCheck<T>(this IEnumerable<T> source) => source?.ToList() ?? new List<T>();

        public static IEnumerable<string> WhereIsNotNullOrEmpty(this IEnumerable<string> source) =>
            source.ToEnumerableWithNullCheck().Where(s => !string.IsNullOrEmpty(s));

        public static IEnumerable<string> SelectNonEmptyAndTrim(this IEnumerable<string> source) =>
            source.ToEnumerableWithNullCheck().Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim());

        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source) => source != null && source.Any();

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToEnumerableWithNullCheck().ToArray()) action(item);
        }

        public static void RemoveWhere<T>(this List<T> list, Func<T, bool> predicate) => list.RemoveAll(i => predicate(i));

        public static HashSet<T> ToSet<T>(this IEnumerable<T> source) => new HashSet<T>(source.ToEnumerableWithNullCheck());

        // Like ToDictionary, but items sharing a key are grouped and the value is picked from the group.
        public static Dictionary<TKey, TValue> ToSafeDictionary<T, TKey, TValue>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<IEnumerable<T>, TValue> valueSelector) =>
            source.ToEnumerableWithNullCheck().GroupBy(keySelector).ToDictionary(g => g.Key, g => valueSelector(g));

        // Keeps the first item of each key, in order.
        public static IEnumerable<T> Dedup<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            return source.ToEnumerableWithNullCheck().Where(i => seen.Add(keySelector(i)));
        }

        public static void Diff<T>(this HashSet<T> source, HashSet<T> other, out HashSet<T> sourceMinusOther, out HashSet<T> otherMinusSource)
        {
            sourceMinusOther = new HashSet<T>(source.ToEnumerableWithNullCheck().Where(i => other == null || !other.Contains(i)));
            otherMinusSource = new HashSet<T>(other.ToEnumerableWithNullCheck().Where(i => source == null || !source.Contains(i)));
        }
    }
}
