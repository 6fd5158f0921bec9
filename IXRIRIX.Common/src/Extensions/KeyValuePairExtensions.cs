using System.Collections.Generic;

namespace IXRIRIX.Common.Extensions
{
    // foreach (var (key, value) in dictionary), which net48's KeyValuePair lacks.
    public static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
