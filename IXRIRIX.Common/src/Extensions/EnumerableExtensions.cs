using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Misc;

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

        public static HashSet<T> ToSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null) => new HashSet<T>(source.ToEnumerableWithNullCheck(), comparer);

        // The items as one comma-separated string, the inverse of string.ToStringArray.
        public static string ToStringArray<T>(this IEnumerable<T> source) => source == null ? null : string.Join(",", source);

        public static ObservableCollectionEx<T> ToObservableCollectionEx<T>(this IEnumerable<T> source) => new ObservableCollectionEx<T>(source.ToEnumerableWithNullCheck());

        // Makes target mirror source by key: missing items are created, gone ones removed (onRemove), kept ones updated when updateExisting.
        public static void Synchronize2<TVm, TM, TKey>(this IList<TVm> target, IEnumerable<TM> source, Func<TVm, TKey> vmKey, Func<TM, TKey> modelKey,
            Func<TM, TVm> create, bool updateExisting = false, Action<TVm> onRemove = null, Action<TVm, TM> update = null) =>
            Synchronize(target, source.ToEnumerableWithNullCheck().Select(m => new KeyValuePair<TKey, TM>(modelKey(m), m)), vmKey, (k, m) => create(m), updateExisting, onRemove, update);

        // As Synchronize2, where one source item can stand for several target items, one per key.
        public static void SafeSynchronize2Many<TVm, TM, TKey>(this IList<TVm> target, IEnumerable<TM> source, Func<TVm, TKey> vmKey, Func<TM, IEnumerable<TKey>> modelKeys,
            Func<TKey, TM, TVm> create, bool updateExisting = false, Action<TVm> onRemove = null, Action<TVm, TM> update = null) =>
            Synchronize(target, source.ToEnumerableWithNullCheck().SelectMany(m => modelKeys(m).ToEnumerableWithNullCheck().Select(k => new KeyValuePair<TKey, TM>(k, m))), vmKey, create, updateExisting, onRemove, update);

        private static void Synchronize<TVm, TM, TKey>(IList<TVm> target, IEnumerable<KeyValuePair<TKey, TM>> source, Func<TVm, TKey> vmKey,
            Func<TKey, TM, TVm> create, bool updateExisting, Action<TVm> onRemove, Action<TVm, TM> update)
        {
            var wanted = new Dictionary<TKey, TM>();
            var order = new List<TKey>();
            foreach (var pair in source.Where(p => p.Key != null && !wanted.ContainsKey(p.Key)))
            {
                wanted[pair.Key] = pair.Value;
                order.Add(pair.Key);
            }

            var kept = new Dictionary<TKey, TVm>();
            for (var i = target.Count - 1; i >= 0; i--)
            {
                var vm = target[i];
                var key = vmKey(vm);
                if (key != null && wanted.ContainsKey(key) && !kept.ContainsKey(key))
                {
                    kept[key] = vm;
                    continue;
                }

                target.RemoveAt(i);
                onRemove?.Invoke(vm);
            }

            foreach (var key in order)
            {
                if (!kept.TryGetValue(key, out var vm))
                {
                    target.Add(create(key, wanted[key]));
                }
                else if (updateExisting)
                {
                    update?.Invoke(vm, wanted[key]);
                }
            }
        }

        // Like ToDictionary, but items sharing a key are grouped and the value is picked from the group.
        public static Dictionary<TKey, TValue> ToSafeDictionary<T, TKey, TValue>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<IEnumerable<T>, TValue> valueSelector) =>
            source.ToEnumerableWithNullCheck().GroupBy(keySelector).ToDictionary(g => g.Key, g => valueSelector(g));

        // Keeps the first item of each key, in order.
        public static IEnumerable<T> Dedup<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            return source.ToEnumerableWithNullCheck().Where(i => seen.Add(keySelector(i)));
        }

        // Position of item in enumeration order, or -1.
        public static int IndexOf<T>(this IEnumerable<T> source, T item) => source.FindIndex(i => EqualityComparer<T>.Default.Equals(i, item));

        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var i in source.ToEnumerableWithNullCheck())
            {
                if (predicate(i)) return index;
                index++;
            }
            return -1;
        }

        // The item at index, or default when the list is shorter.
        public static T Optional<T>(this IList<T> source, int index) => source != null && index >= 0 && index < source.Count ? source[index] : default;

        // The items other adds to source, and those it drops (ConfigurationBlob.MergeWith's updater and remover).
        public static void Diff<T>(this HashSet<T> source, HashSet<T> other, out HashSet<T> added, out HashSet<T> dropped)
        {
            added = new HashSet<T>(other.ToEnumerableWithNullCheck().Where(i => source == null || !source.Contains(i)));
            dropped = new HashSet<T>(source.ToEnumerableWithNullCheck().Where(i => other == null || !other.Contains(i)));
        }

        public static bool ContainsAll(this IEnumerable<string> source, IEnumerable<string> values, StringComparison comparison) =>
            values.All(v => source.Any(s => string.Equals(s, v, comparison)));

        // The items in consecutive pages of at most pageSize items.
        public static IEnumerable<T[]> Pages<T>(this IEnumerable<T> source, int pageSize) =>
            source.Select((item, index) => new { item, index }).GroupBy(x => x.index / pageSize, x => x.item).Select(g => g.ToArray());
    }
}
