using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.Extensions
{
    public static class DictionaryExtensions
    {
        // "a=1&b=2", keys and values URL-encoded (the caller adds the "?").
        public static string ToQueryString(this IDictionary<string, string> dict) =>
            string.Join("&", dict.Select(s => $"{System.Web.HttpUtility.UrlEncode(s.Key)}={System.Web.HttpUtility.UrlEncode(s.Value)}"));

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default) =>
            key != null && dict.TryGetValue(key, out var value) ? value : defaultValue;

        // The value the map gives this key (e.g. a server's state name), or the default.
        public static TValue GetValueOrDefault<TValue>(this string key, IDictionary<string, TValue> map, TValue defaultValue = default) =>
            map.GetValueOrDefault(key, defaultValue);

        public static TValue GetValueOrDefaultFunc<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> defaultValue) =>
            dict.TryGetValue(key, out var value) ? value : defaultValue();

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TKey, TValue> factory)
        {
            if (!dict.TryGetValue(key, out var value))
            {
                value = factory(key);
                dict[key] = value;
            }
            return value;
        }

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> factory) =>
            dict.GetOrAdd(key, k => factory());

        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, out TValue value) =>
            dict.TryGetValue(key, out value) && dict.Remove(key);

        public static void RemoveWhere<TKey, TValue>(this IDictionary<TKey, TValue> dict, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            foreach (var item in dict.Where(predicate).ToArray()) dict.Remove(item.Key);
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dict, IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            foreach (var item in items.ToEnumerableWithNullCheck()) dict[item.Key] = item.Value;
        }

        public static Dictionary<TValue, TKey> InvertDictionary<TKey, TValue>(this IDictionary<TKey, TValue> dict) =>
            dict.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static TDict AddInline<TDict, TKey, TValue>(this TDict dict, TKey key, TValue value) where TDict : IDictionary<TKey, TValue>
        {
            dict[key] = value;
            return dict;
        }

        // Adds the entry unless the value is null or default, and returns the dictionary for chaining.
        public static TDict AddInlineIfNotDefault<TDict, TKey, TValue>(this TDict dict, TKey key, TValue value) where TDict : IDictionary<TKey, TValue>
        {
            if (!EqualityComparer<TValue>.Default.Equals(value, default)) dict[key] = value;
            return dict;
        }

        // What other adds or changes against source, and the entries of source that other drops (ConfigurationBlob.MergeWith's updater and remover).
        public static void Diff<TKey, TValue>(this Dictionary<TKey, TValue> source, Dictionary<TKey, TValue> other, out Dictionary<TKey, TValue> changed, out Dictionary<TKey, TValue> dropped)
        {
            changed = Minus(other, source);
            dropped = source.ToEnumerableWithNullCheck().Where(kv => other == null || !other.ContainsKey(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        private static Dictionary<TKey, TValue> Minus<TKey, TValue>(Dictionary<TKey, TValue> a, Dictionary<TKey, TValue> b) =>
            a.ToEnumerableWithNullCheck()
                .Where(kv => b == null || !b.TryGetValue(kv.Key, out var v) || !Equals(v, kv.Value))
                .ToDictionary(kv => kv.Key, kv => kv.Value);
    }
}
