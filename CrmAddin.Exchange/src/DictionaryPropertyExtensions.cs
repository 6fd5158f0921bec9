/*
 * Looks up an entry of an EWS DictionaryProperty by key and returns a default when the key is
 * absent, by reaching into the dictionary property's non-public storage.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Exchange.WebServices.Data;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Exchange
{
    public static class DictionaryPropertyExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this DictionaryProperty<TKey, TValue> d, TKey key,
            TValue defaultValue = default(TValue)) where TValue : DictionaryEntryProperty<TKey>
        {
            // Reads the non-public instance property named Entries through reflection and casts it
            // to Dictionary<TKey, TValue>. If that property does not exist, GetProperty yields
            // null and the GetValue call throws.
            Dictionary<TKey, TValue> contentDictionary = 
                (Dictionary<TKey, TValue>)d.GetType().GetProperty("Entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d);
            // The lookup is delegated to the Dictionary GetValueOrDefault extension, with key and
            // defaultValue passed through unchanged.
            return contentDictionary.GetValueOrDefault(key, defaultValue);
        }
    }
}
